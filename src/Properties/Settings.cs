/*
 * Holds the application's user settings as one shared instance and stores them as Cubicpuzzle.xml
 * in App.WorkPath. LoadSetting sets up the MRU list and records the file's write time. It then
 * passes the XML reader to GetSettings, which routes each element to a property, to the image
 * readers or to the voice components. After that it migrates values from older files and applies
 * BackColor to the main window. SaveSetting writes the same elements back, but only while the
 * file's write time still matches the one recorded at the last load or save. vImageList starts
 * with six entries, which both image readers and the CustomImage check index into.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Windows.Media;
using ControlLibrary;

namespace Cubicpuzzle.Properties
{
  internal sealed class Settings : ViewModelBase
  {
    private const string _strFileName = "Cubicpuzzle.xml";
    private const int MaxImage = 20;
    private const int MRUCount = 20;
    /// <summary>
    /// Created when the type is initialized; Default hands out this same object, so all callers
    /// share one set of values.
    /// </summary>
    private static Settings defaultInstance = new Settings();
    public static Settings Default
    {
      get { return defaultInstance; }
    }
    private Version Version = new Version();
    /// <summary>
    /// Write time of the settings file as seen at the last load or successful save; FileTimeCheck
    /// compares against it to notice outside changes.
    /// </summary>
    public DateTime SettingTime { get; private set; }
    // settings
    public string MainWindow { get; set; } = string.Empty;
    public string SettingDlg { get; set; } = string.Empty;
    public string BHCommdDlg { get; set; } = string.Empty;
    /// <summary>
    /// Speed is kept within MinDuration..MaxDuration only when read from the file; the setter
    /// itself accepts any value.
    /// </summary>
    private const double MinDuration = 150;// [ms]
    public Color BackColor { get; set; } = Colors.Transparent;
    public double Speed { get; set; } = 250; // [ms]
    private const double MaxDuration = 1200; // [ms]
    public int PatternNo { get; set; } = 0;
    /// <summary>
    /// FaceName, ColorCode and CustomImage each hold six slots, indexes 0 to 5, stored as elements
    /// numbered 1 to 6.
    /// </summary>
    public string[] FaceName { get; set; } = [string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty];
    public Color[] ColorCode { get; set; } = [Colors.White, Colors.DarkBlue, Colors.Red, Colors.Green, Colors.Orange, Colors.Yellow];
    public int[] CustomImage { get; set; } = [8, 10, 10, 8, 8, 10];
    public bool FrameBox { get; set; } = false;
    public bool Listen { get; set; } = false;
    //
    public List<ImageData> vImageList { get; private set; } = [];
    public MruManage MRUManage { get; private set; } = new MruManage(false);


    /// <summary>
    /// Six placeholder entries ensure that indexes 0 to 5 exist before the legacy image elements,
    /// ReadImages or LoadSetting's CustomImage loop address them.
    /// </summary>
    public Settings()
    {
      for (int iLoop = 0; iLoop < 6; iLoop++)
      {
        vImageList.Add(new ImageData(string.Empty, Colors.Transparent));
      }
    }

    /// <summary>
    /// True only when the file exists and its write time differs from SettingTime. A missing file
    /// or a failed time lookup gives false, which lets the save go ahead.
    /// </summary>
    private bool FileTimeCheck(string file)
    {
      if (File.Exists(file))
        try { return SettingTime != File.GetLastWriteTime(file); }
        catch { }
      //
      return false;
    }


    /// <summary>
    /// Silently skips the write when the file was changed since it was last read or written, so
    /// those outside edits are kept.
    /// </summary>
    public void SaveSetting()
    {
      string strFile = Path.Combine(App.WorkPath, _strFileName);
      //
      if (FileTimeCheck(strFile))
      { // Settings changed .....
        // abort save
        return;
      }


      // image list compaction
      // avoid show customized image
      if (26 < vImageList.Count) // onther image field started point
      {
        // Keeps only the first 26 entries; for example 30 entries give iRemove 4, and index 26 is
        // removed four times as later items shift down.
        int iRemove = vImageList.Count - 26;
        for (int iLoop = 0; iLoop < iRemove; iLoop++)
        {
          vImageList.RemoveAt(26);
        }
      }
      //
      XmlWriterSettings settings = new XmlWriterSettings()
      {
        Indent = true,
        IndentChars = ("    ")
      };
      // Any write failure is swallowed and leaves SettingTime unchanged.
      try
      {
        using (XmlWriter writer = XmlWriter.Create(strFile, settings))
        {
          writer.WriteStartElement("Settings");
          //
          writer.WriteElementString("Version", string.Format("{0}", App.VerInfo.Version));
          writer.WriteElementString("MainWindow", MainWindow);
          writer.WriteElementString("SettingDlg", SettingDlg);
          writer.WriteElementString("BHCommdDlg", BHCommdDlg);
          // Colors are written in their default text form and read back through Libs.CheckValue
          // with the current color as the fallback.
          writer.WriteElementString("BackColor", string.Format("{0}", BackColor));
          //
          writer.WriteElementString("PatternNo", string.Format("{0}", PatternNo));
          writer.WriteElementString("Speed", string.Format("{0}", Speed));
          writer.WriteElementString("FaceName1", FaceName[0]);
          writer.WriteElementString("FaceName2", FaceName[1]);
          writer.WriteElementString("FaceName3", FaceName[2]);
          writer.WriteElementString("FaceName4", FaceName[3]);
          writer.WriteElementString("FaceName5", FaceName[4]);
          writer.WriteElementString("FaceName6", FaceName[5]);
          writer.WriteElementString("ColorName1", string.Format("{0}", ColorCode[0]));
          writer.WriteElementString("ColorName2", string.Format("{0}", ColorCode[1]));
          writer.WriteElementString("ColorName3", string.Format("{0}", ColorCode[2]));
          writer.WriteElementString("ColorName4", string.Format("{0}", ColorCode[3]));
          writer.WriteElementString("ColorName5", string.Format("{0}", ColorCode[4]));
          writer.WriteElementString("ColorName6", string.Format("{0}", ColorCode[5]));
          //
          writer.WriteElementString("CustomImage1", string.Format("{0}", CustomImage[0]));
          writer.WriteElementString("CustomImage2", string.Format("{0}", CustomImage[1]));
          writer.WriteElementString("CustomImage3", string.Format("{0}", CustomImage[2]));
          writer.WriteElementString("CustomImage4", string.Format("{0}", CustomImage[3]));
          writer.WriteElementString("CustomImage5", string.Format("{0}", CustomImage[4]));
          writer.WriteElementString("CustomImage6", string.Format("{0}", CustomImage[5]));
          //
          writer.WriteElementString("FrameBox", string.Format("{0}", FrameBox));
          writer.WriteElementString("Listen", string.Format("{0}", Listen));
          //
          WriteImages(writer);
          //
          writer.WriteStartElement("MRUFiles");
          // Only the file path of each MRU entry is stored; icons are registered again on every
          // load.
          foreach (MRUFile file in MRUManage.List)
            writer.WriteElementString("File", file.file);
          writer.WriteEndElement();

          // The voice components write their own elements inside Settings; GetSettings hands the
          // VoiceData and VoiceDlg elements back to their loaders.
          App.VListen.SaveData(writer);
          VoiceSetDlg.SaveDlgInfo(writer);
          //
          writer.WriteEndElement();
        }
        //
        // update last save time
        SettingTime = File.GetLastWriteTime(strFile);
      }
      catch { }
    }

    /// <summary>
    /// The MRU manager is initialized before the file is read, because the MRUFiles handler in
    /// GetSettings adds entries to it.
    /// </summary>
    public void LoadSetting()
    {
      // MRU
      MRUManage.Initialize(App.WorkPath, MRUCount, false, null);
      //
      // Icons
      MRUManage.AddIcon(".cube", "pack://application:,,,/Resources/cubicpuzzle.ico");
      MRUManage.AddIcon(".capture", "pack://application:,,,/Resources/CubeCapture.ico");
      //
      string strFile = Path.Combine(App.WorkPath, _strFileName);
      // A missing or malformed file lands in the catch. Only the face names get defaults there,
      // and the upgrade steps and BackColor assignment below are skipped. The file's time is
      // taken first, so SaveSetting can still replace a malformed file.
      try
      { // as XML format
        // update last save time
        SettingTime = File.GetLastWriteTime(strFile);
        // The first element found, normally the root, starts GetSettings, which consumes nodes up
        // to the closing Settings tag; the root's name itself is not checked.
        using (XmlReader reader = XmlReader.Create(strFile))
        {
          while (reader.Read())
          {
            if (reader.NodeType == XmlNodeType.Element)
            { // node seekded
              GetSettings(reader);
            }
          }
        }
      }
      catch
      {
        // Defaults come from the localized color names, while ColorCode, CustomImage and the other
        // fields keep their initial values.
        FaceName[0] = Resources.T_White;
        FaceName[1] = Resources.T_Blue;
        FaceName[2] = Resources.T_Red;
        FaceName[3] = Resources.T_Green;
        FaceName[4] = Resources.T_Orange;
        FaceName[5] = Resources.T_Yellow;
        return;
      }
      //
      if (Version == new Version(2, 2))
      {// change old version's parameters (100 start)
        // Values of 100 or more are shifted to start at 22; for example 105 becomes 105 - 100 + 22
        // = 27.
        for (int i = 0; i < 6; i++)
          if (100 <= CustomImage[i])
            CustomImage[i] = CustomImage[i] - 100 + 22;
      }
      // Below 22 clears the face's image entry; otherwise the value is forced to 22 + i, so index
      // 3 holding 24 becomes 25.
      for (int i = 0; i < 6; i++)
        if (CustomImage[i] < 22)
          vImageList[i].Set(string.Empty, Colors.Transparent);
        else if (CustomImage[i] != 22 + i)
          CustomImage[i] = 22 + i;
      //
      if (Version < new Version(3, 7, 6, 14)) // V7.6.14a 3.7.6.14
        CubicSolver.CubicSolver.TableClear(App.WorkPath);
      //
      Cubicpuzzle.MainWindow.BackColor = BackColor;
    }

    /// <summary>
    /// Parses with the given default, then accepts the result only inside min..max inclusive; note
    /// the argument order max before min. For example, Speed text "100" is below 150, so the
    /// current Speed is kept.
    /// </summary>
    private double CheckValue(string str, double def, double max, double min)
    {
      double value = Libs.CheckValue(str, def);
      if (!(value < min) && !(max < value))
        return value;
      return def;
    }

    /// <summary>
    /// Reads nodes until the closing Settings tag. Each known element name sets a field or calls a
    /// helper; unknown elements are skipped.
    /// </summary>
    private void GetSettings(XmlReader reader)
    {
      while (reader.Read())
      { // find end element
        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "Settings")
          break;

        if (reader.NodeType == XmlNodeType.Element)
        { // new node found
          switch (reader.Name)
          {
            case "Version": Version = Libs.CheckValue(reader.ReadString(), Version); break;
            case "MainWindow": MainWindow = Libs.CheckValue(reader.ReadString(), MainWindow); break;
            case "SettingDlg": SettingDlg = Libs.CheckValue(reader.ReadString(), SettingDlg); break;
            case "BHCommdDlg": BHCommdDlg = Libs.CheckValue(reader.ReadString(), BHCommdDlg); break;
            case "BackColor": BackColor = Libs.CheckValue(reader.ReadString(), BackColor); break;
            case "PatternNo": PatternNo = Libs.CheckValue(reader.ReadString(), PatternNo); break;
            // Speed is the only value range-checked here, against 150..1200 ms.
            case "Speed": Speed = CheckValue(reader.ReadString(), Speed, MaxDuration, MinDuration); break;
            // A face name falls back to the localized color name, not to the current value.
            case "FaceName1": FaceName[0] = Libs.CheckValue(reader.ReadString(), Resources.T_White); break;
            case "FaceName2": FaceName[1] = Libs.CheckValue(reader.ReadString(), Resources.T_Blue); break;
            case "FaceName3": FaceName[2] = Libs.CheckValue(reader.ReadString(), Resources.T_Red); break;
            case "FaceName4": FaceName[3] = Libs.CheckValue(reader.ReadString(), Resources.T_Green); break;
            case "FaceName5": FaceName[4] = Libs.CheckValue(reader.ReadString(), Resources.T_Orange); break;
            case "FaceName6": FaceName[5] = Libs.CheckValue(reader.ReadString(), Resources.T_Yellow); break;
            case "ColorName1": ColorCode[0] = Libs.CheckValue(reader.ReadString(), ColorCode[0]); break;
            case "ColorName2": ColorCode[1] = Libs.CheckValue(reader.ReadString(), ColorCode[1]); break;
            case "ColorName3": ColorCode[2] = Libs.CheckValue(reader.ReadString(), ColorCode[2]); break;
            case "ColorName4": ColorCode[3] = Libs.CheckValue(reader.ReadString(), ColorCode[3]); break;
            case "ColorName5": ColorCode[4] = Libs.CheckValue(reader.ReadString(), ColorCode[4]); break;
            case "ColorName6": ColorCode[5] = Libs.CheckValue(reader.ReadString(), ColorCode[5]); break;
            //
            case "CustomImage1": CustomImage[0] = Libs.CheckValue(reader.ReadString(), CustomImage[0]); break;
            case "CustomImage2": CustomImage[1] = Libs.CheckValue(reader.ReadString(), CustomImage[1]); break;
            case "CustomImage3": CustomImage[2] = Libs.CheckValue(reader.ReadString(), CustomImage[2]); break;
            case "CustomImage4": CustomImage[3] = Libs.CheckValue(reader.ReadString(), CustomImage[3]); break;
            case "CustomImage5": CustomImage[4] = Libs.CheckValue(reader.ReadString(), CustomImage[4]); break;
            case "CustomImage6": CustomImage[5] = Libs.CheckValue(reader.ReadString(), CustomImage[5]); break;
            //
            case "FrameBox": FrameBox = Libs.CheckValue(reader.ReadString(), FrameBox); break;
            case "Listen": Listen = Libs.CheckValue(reader.ReadString(), Listen); break;
            //
            case "MyImageFile1": case "MyImageMask1": case "MyImageFile2": case "MyImageMask2": case "MyImageFile3": case "MyImageMask3": case "MyImageFile4": case "MyImageMask4": case "MyImageFile5": case "MyImageMask5": case "MyImageFile6": case "MyImageMask6":
              // Older files stored six file/mask pairs as separate elements; they are mapped onto
              // the first six image entries.
              CovertImageData(reader); break;
            case "MyImageFiles":
              if (reader.NodeType == XmlNodeType.EndElement) continue;
              ReadImages(reader); break;
            case "MRUFiles": // MRU XML
              // An empty MRUFiles element has no end tag to wait for, so the inner loop is
              // skipped.
              if (reader.IsEmptyElement) continue;
              while (reader.Read())
              {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "MRUFiles")
                  break;
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "File")
                {
                  string str = reader.ReadString();
                  // Empty paths are dropped, and once the manager holds MRUCount (20) entries,
                  // further File elements are ignored.
                  if (!string.IsNullOrEmpty(str) && MRUManage.Count < MRUCount)
                    MRUManage.Add(file: str);
                }
              }
              break;
            //
            case "VoiceData":
              if (reader.NodeType == XmlNodeType.EndElement) continue;
              // The voice component reads its own child elements from the shared reader.
              App.VListen.LoadData(reader); 
              break;
            case "VoiceDlg": // dialog XML node
              if (reader.NodeType == XmlNodeType.EndElement) continue;
              VoiceSetDlg.LoadDlgInfo(reader);
              break;
          }
        }
      } // loop node
    }
    /// <summary>
    /// reader.Name is switched on after ReadString; for an element with text, the reader then sits
    /// on the end tag, which carries the same name.
    /// </summary>
    private void CovertImageData(XmlReader reader)
    {
      string value = Libs.CheckValue(reader.ReadString(), string.Empty);
      switch (reader.Name)
      {
        case "MyImageFile1": vImageList[0].Set(value, Colors.Transparent); break;
        case "MyImageFile2": vImageList[1].Set(value, Colors.Transparent); break;
        case "MyImageFile3": vImageList[2].Set(value, Colors.Transparent); break;
        case "MyImageFile4": vImageList[3].Set(value, Colors.Transparent); break;
        case "MyImageFile5": vImageList[4].Set(value, Colors.Transparent); break;
        case "MyImageFile6": vImageList[5].Set(value, Colors.Transparent); break;
        case "MyImageMask1": vImageList[0].Set(ColorData.ConvertColor(value, Colors.Transparent)); break;
        case "MyImageMask2": vImageList[1].Set(ColorData.ConvertColor(value, Colors.Transparent)); break;
        case "MyImageMask3": vImageList[2].Set(ColorData.ConvertColor(value, Colors.Transparent)); break;
        case "MyImageMask4": vImageList[3].Set(ColorData.ConvertColor(value, Colors.Transparent)); break;
        case "MyImageMask5": vImageList[4].Set(ColorData.ConvertColor(value, Colors.Transparent)); break;
        case "MyImageMask6": vImageList[5].Set(ColorData.ConvertColor(value, Colors.Transparent)); break;
      }
    }

    /// <summary>
    /// Each Data element collects File, Mask and Tip, then commits them at its end tag. The first
    /// six overwrite the constructor's placeholders, and later ones are appended.
    /// </summary>
    private void ReadImages(XmlReader reader)
    {
      int iCount = 0;
      string file = string.Empty;
      string mask = string.Empty;
      string tip = string.Empty;
      while (reader.Read())
      {
        // find end element
        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "MyImageFiles")
          break;
        if (reader.NodeType == XmlNodeType.Element)
          while (reader.Read())
          {
            if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "Data")
            { // Data node
              Color color = ColorData.ConvertColor(mask, Colors.Transparent);
              if (iCount < 6)
                vImageList[iCount].Set(file, color, tip);
              else vImageList.Add(new ImageData(file, color, tip));
              // Reset after each Data so that a child missing from the next entry falls back to
              // empty rather than inheriting the previous values.
              file = mask = tip = string.Empty;
              iCount++;
              break;
            }
            if (reader.NodeType != XmlNodeType.Element) continue;
            switch (reader.Name)
            {
              case "File": file = Libs.CheckValue(reader.ReadString(), string.Empty); break;
              // "#00FFFFFF" is the fallback passed to Libs.CheckValue for the mask; ConvertColor
              // then falls back to Transparent if the text cannot be converted.
              case "Mask": mask = Libs.CheckValue(reader.ReadString(), "#00FFFFFF"); break;
              case "Tip": tip = Libs.CheckValue(reader.ReadString(), string.Empty); break;
            }
          }
      }
    }
    /// <summary>
    /// Writes one Data element per entry in list order with File, Mask and Tip, the layout
    /// ReadImages reads back.
    /// </summary>
    private void WriteImages(XmlWriter writer)
    {
      writer.WriteStartElement("MyImageFiles");
      foreach (var item in vImageList)
      {
        writer.WriteStartElement("Data");
        writer.WriteElementString("File", item.Name);
        writer.WriteElementString("Mask", $"{item.Mask}");
        writer.WriteElementString("Tip", item.Tip);
        writer.WriteEndElement();

      }
      writer.WriteEndElement();
    }
  } // Settings


}
