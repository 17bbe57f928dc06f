using System;
using EvroNo.Client.Helpers;

namespace EvroNo.Client.General
{
    public delegate void DocumentDragEventHandler(object sender, DocumentDragEventArgs e);

    /// <summary>
    /// Carries the data object of documents being dragged out of the client.
    /// </summary>
    public class DocumentDragEventArgs : EventArgs
    {
        public DocumentDragEventArgs(VirtualFileDataObject dataObject)
        {
            DataObject = dataObject;
        }

        public VirtualFileDataObject DataObject { get; private set; }
    }
}
