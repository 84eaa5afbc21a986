Imports System
Imports System.Collections
Imports System.Collections.Generic

Imports Rhino
Imports Rhino.Geometry

Imports Grasshopper
Imports Grasshopper.Kernel
Imports Grasshopper.Kernel.Data
Imports Grasshopper.Kernel.Types{F1E9C364-7C5C}
{D3221BB2-BFB4}
{290F0A8E-C2E7}
Public Class Script_Instance
  Implements IGH_ScriptInstance

  Private Sub RunScript({C5D44693-359B}){5A4F9E75-052F}
{661C96CD-DE31}
  End Sub{A212044D-CBBF}

  ' <Custom additional code> {9B9317FF-34AE}
{5EFBB44A-673A}
  ' </Custom additional code> {D62AA8D4-DA59}
End Class
