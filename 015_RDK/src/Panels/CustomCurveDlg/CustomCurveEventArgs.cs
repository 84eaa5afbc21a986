/*
 * Event data carrying the XML string that CustomCurveDlg sends with each curve change.
 */
using System;

namespace RDK.Panels.CustomCurveDlg
{
    class CustomCurveEventArgs : EventArgs
    {
        public string XML;
    }
}
