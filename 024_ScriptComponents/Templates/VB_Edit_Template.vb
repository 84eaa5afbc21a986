{D3221BB2-BFB4}
{F1E9C364-7C5C}
Imports System
Imports System.Collections
Imports System.Collections.Generic

Imports Rhino
Imports Rhino.Geometry

Imports Grasshopper
Imports Grasshopper.Kernel
Imports Grasshopper.Kernel.Data
Imports Grasshopper.Kernel.Types

Public Class Script_Instance
  Implements IGH_ScriptInstance

  Private Sub RunScript({C5D44693-359B})
{290F0A8E-C2E7}
{661C96CD-DE31}
{5A4F9E75-052F}
  End Sub

  ' <Custom additional code>
{A212044D-CBBF}
{5EFBB44A-673A}
{9B9317FF-34AE}
  ' </Custom additional code>
End Class
{D62AA8D4-DA59}
