/*
 * Defines RdkPanelsUtilities, which has only an empty public constructor.
 */
using System.Windows;
using Rhino;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.Render;

namespace RDK
{
    namespace Panels
    {
    	class RdkPanelsUtilities
    	{
            public RdkPanelsUtilities()
    		{
    		}
    	}
    }
}
