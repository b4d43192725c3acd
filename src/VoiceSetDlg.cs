using System.Xml;

namespace Cubicpuzzle {
  /// <summary>
  /// The voice settings dialog's saved state: the VoiceDlg element's text, carried through a load and a save.
  /// </summary>
  public static class VoiceSetDlg {
    static string DlgInfo = string.Empty;

    public static void SaveDlgInfo(XmlWriter writer) => writer.WriteElementString("VoiceDlg", DlgInfo);

    public static void LoadDlgInfo(XmlReader reader) => DlgInfo = reader.ReadString();
  }
}
