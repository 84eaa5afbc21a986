Option Strict Off
Option Explicit On

Imports System
Imports System.Collections
Imports System.Collections.Generic
Imports Microsoft.VisualBasic

Imports Rhino
Imports Rhino.Geometry

Imports Grasshopper
Imports Grasshopper.Kernel
Imports Grasshopper.Kernel.Data
Imports Grasshopper.Kernel.Types

{D3221BB2-BFB4}

''' <summary>
''' The class the VB script component compiles: RunScript holds the user's code.
''' </summary>
Public Class Script_Instance
  Implements IGH_ScriptInstance

  Private RhinoDocument As RhinoDoc
  Private Component As IGH_Component
  Private Iteration As Integer
  Private ReadOnly __out As New List(Of String)

  ''' <summary>Writes a line to the out output.</summary>
  Private Sub Print(ByVal text As String)
    __out.Add(text)
  End Sub
  Private Sub Print(ByVal format As String, ByVal ParamArray args As Object())
    __out.Add(String.Format(format, args))
  End Sub

  ''' <summary>Writes the public members of the object's type to the out output.</summary>
  Private Sub Reflect(ByVal obj As Object)
    If obj Is Nothing Then
      Print("<null>")
      Return
    End If
    For Each member In obj.GetType().GetMembers()
      Print(member.ToString())
    Next
  End Sub

  Private Sub RunScript({C5D44693-359B}){5A4F9E75-052F}
{661C96CD-DE31}
  End Sub{A212044D-CBBF}

  ' <Custom additional code> {9B9317FF-34AE}
{5EFBB44A-673A}
  ' </Custom additional code> {D62AA8D4-DA59}

  Public Sub BeforeRunScript() Implements IGH_ScriptInstance.BeforeRunScript
  End Sub
  Public Sub AfterRunScript() Implements IGH_ScriptInstance.AfterRunScript
  End Sub
  Public ReadOnly Property ClippingBox As BoundingBox Implements IGH_ScriptInstance.ClippingBox
    Get
      Return BoundingBox.Empty
    End Get
  End Property
  Public Sub DrawViewportWires(ByVal args As IGH_PreviewArgs) Implements IGH_ScriptInstance.DrawViewportWires
  End Sub
  Public Sub DrawViewportMeshes(ByVal args As IGH_PreviewArgs) Implements IGH_ScriptInstance.DrawViewportMeshes
  End Sub

  Public Sub InvokeRunScript(ByVal owner As IGH_Component, ByVal rhinoDocument As Object, ByVal iteration As Integer, ByVal inputs As List(Of Object), ByVal DA As IGH_DataAccess) Implements IGH_ScriptInstance.InvokeRunScript{AC616A7F-4164}
    Me.Component = owner
    Me.Iteration = iteration
    Me.RhinoDocument = TryCast(rhinoDocument, RhinoDoc)
    __out.Clear()

{9DA6A9FD-EDED}
{64702E61-FE2B}
    RunScript({1A0040B5-9A3F})

    If __out.Count > 0 AndAlso owner.Params.Output.Count > 0 AndAlso TypeOf owner.Params.Output(0) Is Grasshopper.Kernel.Parameters.Param_String Then
      DA.SetDataList(0, __out)
    End If
{04BE4B3A-3ED4}
  End Sub{5A6A1B50-F4A1}
End Class
