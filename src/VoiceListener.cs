using System;
using System.Collections.Generic;
using System.Linq;
using System.Speech.Recognition;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Xml;
using ControlLibrary;
using Res = Cubicpuzzle.Properties.Resources;

namespace Cubicpuzzle {
  /// <summary>
  /// A voice command: its word, and the side it chooses (Command.Face) or the turn it makes.
  /// </summary>
  public class VoiceCommand {
    string _voice = string.Empty;
    public string Voice { get => _voice; set => _voice = value.Trim(); }
    public Command Command { get; private set; }
    public int Side { get; private set; }

    public VoiceCommand(string voice, Command command, int side = -1) {
      Voice = voice;
      Command = command;
      Side = side;
    }
  }

  /// <summary>
  /// Listens for the command words (and, to try the microphone, dictation) with System.Speech.
  /// </summary>
  public class VoiceListener {
    readonly SpeechRecognitionEngine? Engine;
    List<VoiceCommand>? _commands;
    int ChosenSide = -1;

    /// <summary>
    /// A recognizer is installed.
    /// </summary>
    public bool Enable { get; private set; }

    /// <summary>
    /// Listening.
    /// </summary>
    public bool Active { get; private set; }

    /// <summary>
    /// Built on first use, so that the face names are the ones the settings file has given by then.
    /// </summary>
    public List<VoiceCommand> Commands => _commands ??= MakeCommands();

    public VoiceListener() {
      try {
        if (0 == SpeechRecognitionEngine.InstalledRecognizers().Count) return;
        Engine = new SpeechRecognitionEngine();
        Engine.SetInputToDefaultAudioDevice();
        Engine.SpeechRecognized += (s, e) => Application.Current?.Dispatcher.BeginInvoke(() => Heard(e.Result));
        Enable = true;
      } catch (Exception) {
        Engine = null;
      }
    }

    static List<VoiceCommand> MakeCommands() {
      var list = Enumerable.Range(0, 6).Select(side => new VoiceCommand(Properties.Settings.Default.FaceName[side], Command.Face, side)).ToList();
      string[] sides = { Res.V_DOWN, Res.V_LEFT, Res.V_FRONT, Res.V_RIGHT, Res.V_BACK, Res.V_UP };
      list.AddRange(sides.Select((word, side) => new VoiceCommand(word, Command.Face, side)));
      list.Add(new VoiceCommand(Res.V_R90, Command.R90));
      list.Add(new VoiceCommand(Res.V_L90, Command.L90));
      list.Add(new VoiceCommand(Res.V_R180, Command.R180));
      return list;
    }

    /// <summary>
    /// Starts or stops listening to the command words.
    /// </summary>
    public void SetState(bool on) {
      if (on) RuleUpdate(false, true);
      else if (Active) {
        Engine!.RecognizeAsyncCancel();
        Active = false;
      }
    }

    /// <summary>
    /// The command grammar is built from Commands whenever listening starts.
    /// </summary>
    public void UpdateRule(bool listen) => SetState(listen);

    /// <summary>
    /// Loads the dictation grammar, the command grammar or both, and listens.
    /// </summary>
    public void RuleUpdate(bool dictation, bool commands) {
      if (Engine == null) return;
      Engine.UnloadAllGrammars();
      if (dictation) Engine.LoadGrammar(new DictationGrammar());
      if (commands) {
        var words = Commands.Select(c => c.Voice).Where(w => w.Length > 0).Distinct().ToArray();
        Engine.LoadGrammar(new Grammar(new GrammarBuilder(new Choices(words))));
      }
      if (!Active) Engine.RecognizeAsync(RecognizeMode.Multiple);
      Active = true;
    }

    void Heard(RecognitionResult result) {
      if (result.Grammar is DictationGrammar) {
        if (Application.Current.MainWindow != null)
          MsgBox.PopupTip(Application.Current.MainWindow, result.Text, PlacementMode.Center, 2000, 12);
        return;
      }
      var command = Commands.Find(c => c.Voice == result.Text);
      if (command == null) return;
      if (Command.Face == command.Command) {
        ChosenSide = command.Side;
        return;
      }
      if (0 <= ChosenSide && Application.Current.MainWindow is MainWindow main && !main.IsBusy)
        main.BHSolution(MainWindow.MoveText(MainWindow.TurnCode(ChosenSide, command.Command)), string.Empty, text => { });
    }

    /// <summary>
    /// The commands' words, in the settings file's VoiceData element.
    /// </summary>
    public void SaveData(XmlWriter writer) {
      writer.WriteStartElement("VoiceData");
      foreach (var command in Commands) writer.WriteElementString("Voice", command.Voice);
      writer.WriteEndElement();
    }

    /// <summary>
    /// Reads the words from the VoiceData element to its end, in the order SaveData wrote them.
    /// </summary>
    public void LoadData(XmlReader reader) {
      int index = 0;
      while (reader.Read()) {
        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "VoiceData") break;
        if (reader.NodeType == XmlNodeType.Element && reader.Name == "Voice" && index < Commands.Count) {
          Commands[index].Voice = Libs.CheckValue(reader.ReadString(), Commands[index].Voice);
          index++;
        }
      }
    }
  }
}
