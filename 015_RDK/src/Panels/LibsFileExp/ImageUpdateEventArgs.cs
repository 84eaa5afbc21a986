/*
 * Carries one FileData object as the payload of an event's arguments.
 */
using System;

namespace RDK.Panels.LibsFileExp
{
	class ImageUpdateEventArgs : EventArgs
	{
		public FileData FileData;
	}
}
