/*
 * Exception that carries only a message, passed unchanged to the System.Exception constructor.
 */
using System;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.Render;
using Rhino.Runtime;

namespace RDK.Utilities
{
    class ObjectMaterialPropertiesException : Exception
    {
        public ObjectMaterialPropertiesException(string message)
            :base(message)
        {

        }
    } // ObjectMaterialPropertiesException
}
