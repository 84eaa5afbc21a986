// Stand-in for the script editor's document events: raised with a document's id when it is saved, opened,
// renamed or changed on disk.
using System;

namespace ScriptEditor.Model
{
  public static class DocumentEvents
  {
    public static event Action<Guid> OnSaveDocument;

    public static event Action<Guid> OnOpenDocument;

    public static event Action<Guid> OnDocumentNameChange;

    public static event Action<Guid> OnDocumentModifiedExternally;

    internal static void FireSaveDocument(Guid id) => OnSaveDocument?.Invoke(id);

    internal static void FireOpenDocument(Guid id) => OnOpenDocument?.Invoke(id);

    public static void FireDocumentModifiedExternally(Guid id) => OnDocumentModifiedExternally?.Invoke(id);
  }
}
