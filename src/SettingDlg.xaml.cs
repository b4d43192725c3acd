/*
 * Runs the settings dialog for the cube puzzle, with face names and colors, custom face images,
 * the background color, animation speed, the frame option and voice input. The constructor copies
 * the live Cube's faces into the dialog's own arrays. The buttons, popups and the color picker
 * edit only those arrays. OkBtn_Click writes the edits back to the Cube and the saved settings and
 * sets DialogResult, so Closing saves settings only when OK was used. IsAllFace tells the caller
 * that colors or images changed.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using ControlLibrary;

namespace Cubicpuzzle
	{
	public partial class SettingDlg : Window
		{
		/// <summary>
		/// Modeless background color picker; it is null while no picker is open, because
		/// colorPick_Closed clears it.
		/// </summary>
		private ColorPickDlg? _colorPick;
		private ColorTheme _Theme = new();
		/// <summary>
		/// Cleared while a picked color is pushed into the combo, so the selection change that
		/// causes does not close the picker that sent it.
		/// </summary>
		private bool _selectChange = true;
		private ButtonData[] ColorBtns = new ButtonData[6];
		/// <summary>
		/// Reference face set used by setResetBtn and by a plain reset; the constructor fills it by
		/// reordering the Org arrays.
		/// </summary>
		private Color[] World_ColorCode = new Color[6];
		private string[] World_FaceName = new string[6];

		  #region プロパティ
		private nint Handle => new WindowInteropHelper( this ).Handle;
		private ContextMenu? SystemMenu => Resources[ "systemMenu" ] as ContextMenu;

		public string[]   FaceName    { get; private set; } = new string[6];
		public Color[]    ColorCode   { get; private set; } = new Color[6];
		public Brush[]    FaceBrush   { get; private set; } = new Brush[6];
		/// <summary>
		/// Image number per face; 22 and up means a user image file, and -1 means that file was
		/// missing at load time.
		/// </summary>
		public int[]      CustomImage { get; private set; } = new int[6];
		public ImageData[] MyImageData { get; private set; } = new ImageData[6];

		private Cube       Cube       { get; }

		public bool IsAllFace { get; private set; }
		#endregion

		public SettingDlg()
			{
			InitializeComponent();

			Loaded += SettingDlg_Loaded;

			Title = Properties.Resources.T_Confg;

			SourceInitialized += (s, e) => Win32API.SetWindowPosition( Properties.Settings.Default.SettingDlg, this );
			// The window position is saved on every close, but the settings are written out only
			// after OK.
			Closing += (s, e) =>
			{
			Properties.Settings.Default.SettingDlg = Win32API.GetWindowPosition( this );

			if(DialogResult == true)
				Properties.Settings.Default.SaveSetting();
			};

			// Entries 0, 2 and 4 keep their Org index, while 1, 3 and 5 take Org 5, 1 and 3, so 1
			// and 3 and also 3 and 5 trade places.
			World_ColorCode[ 0] = Cube.ColorCode_Org[0];
			World_ColorCode[ 1] = Cube.ColorCode_Org[5];
			World_ColorCode[ 2] = Cube.ColorCode_Org[2];
			World_ColorCode[ 3] = Cube.ColorCode_Org[1];
			World_ColorCode[ 4] = Cube.ColorCode_Org[4];
			World_ColorCode[ 5] = Cube.ColorCode_Org[3];

			World_FaceName[ 0] = Cube.FaceName_Org[0];
			World_FaceName[ 1] = Cube.FaceName_Org[5];
			World_FaceName[ 2] = Cube.FaceName_Org[2];
			World_FaceName[ 3] = Cube.FaceName_Org[1];
			World_FaceName[ 4] = Cube.FaceName_Org[4];
			World_FaceName[ 5] = Cube.FaceName_Org[3];

			// Falls back to a fresh Cube when the main window is not a MainWindow.
			Cube = (Application.Current.MainWindow as MainWindow)?.Cube ?? new Cube();

			for (int i = 0; i < 6; i++)
				{
				FaceName[i]    = Cube.FaceName[i];
				ColorCode[i]   = Cube.ColorCode[i];
				FaceBrush[i]   = Cube.FaceBrush[0][i];
				CustomImage[i] = Cube.GetImageNo( i );
				MyImageData[i] = new ImageData( Cube.ImageFile[22+i] );
				// A user image whose file no longer exists is marked -1 instead of pointing at a
				// missing file.
				if (CustomImage[i] >= 22 && !File.Exists( MyImageData[i].Name ))
					CustomImage[i]   = -1;
				}

			ColorBtns[0] = new ButtonData( color1Btn, ColorCode[0], FaceName[0], Properties.Resources.T_DOWN  );
			ColorBtns[1] = new ButtonData( color2Btn, ColorCode[1], FaceName[1], Properties.Resources.T_LEFT  );
			ColorBtns[2] = new ButtonData( color3Btn, ColorCode[2], FaceName[2], Properties.Resources.T_FRONT );
			ColorBtns[3] = new ButtonData( color4Btn, ColorCode[3], FaceName[3], Properties.Resources.T_RIGHT );
			ColorBtns[4] = new ButtonData( color5Btn, ColorCode[4], FaceName[4], Properties.Resources.T_BACK  );
			ColorBtns[5] = new ButtonData( color6Btn, ColorCode[5], FaceName[5], Properties.Resources.T_UP    );

			// The mic button is hidden and inert when voice input is unavailable, and its
			// IsDisable look follows whether listening is currently active.
			mic.DataContext = new { MicOn = FindResource( "MicOn" ), MicOff = FindResource( "MicOff" ) };
			mic.IsCollapsed = !App.VListen.Enable;
			mic.IsEnabled   = App.VListen.Enable;
			mic.IsDisable   = !App.VListen.Active;
			}

		private void SettingDlg_Loaded( object sender, RoutedEventArgs e )
			{
			_Theme.Setup( this, false, true, App.isWinMode );
			HwndSource.FromHwnd( Handle ).AddHook( WndProc );

			// Controls are filled here and not in the constructor, after the theme and the message
			// hook are installed on the real window handle.
			sliderSpeed.Value           = Properties.Settings.Default.Speed;
			frameBox   .IsChecked       = App.NoFrame;
			frameBox   .IsEnabled       = App.isWinMode;

			setColorBtn();
			setResetBtn();
			}

		private void Move_Click(object sender, RoutedEventArgs e)
			=> Win32API.SendMessage( Handle, 0x0112, 0xf010, 0 );	// WM_SYSCOMMAND(SC_MOVE)

		private void Version_Click(object sender, RoutedEventArgs e)
			=> App.AboutDlg( Handle );

		private void Close_Click(object sender, RoutedEventArgs e)
			=> Close();

		/// <summary>
		/// Returns one placement at offset (0,0) along the vertical axis, putting the popup's
		/// top-left corner on the target's top-left corner.
		/// </summary>
		public System.Windows.Controls.Primitives.CustomPopupPlacement[] placePopup(Size popupSize, Size targetSize, Point offset)
			{
			var vertical = new System.Windows.Controls.Primitives.CustomPopupPlacement( new Point( 0, 0 ),
																						System.Windows.Controls.Primitives.PopupPrimaryAxis.Vertical );
			return [ vertical ];
			}

		private void ShowContextMenu()
			{
			if (SystemMenu == null) return;
			SystemMenu.PlacementTarget  = this;
			SystemMenu.IsOpen = true;
			}

		#region 処理
		protected override void OnKeyDown( KeyEventArgs e )
			{
			// Alt+Space arrives as a SystemKey; it opens the themed context menu in place of the
			// standard system menu.
			if(Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.Space)
				{// SystemMenu
				ShowContextMenu();
				e.Handled  = true;
				return;
				}
			base.OnKeyDown( e );
			}

		private nint WndProc( nint hwnd, int msg, nint wParam, nint lParam, ref bool handled )
			{
			// Lets the system-menu helper replace the native menu with ShowContextMenu, then lets
			// the theme claim any message it handles; zero is returned either way.
			Win32API.SystemMenu( ShowContextMenu, msg, wParam, ref handled );
			if(_Theme.CheckTheme( this, msg, lParam, App.isWinMode ))
				handled = true;
			return IntPtr.Zero;
			}
		#endregion

		private void blockColor_Click(object sender, RoutedEventArgs e)
			{
			// A background color picker left open is closed before the modal face popup starts.
			if (_colorPick?.IsVisible == true)
				_colorPick.Close();
			var btn = sender as Button;
			int no  = GetColorNo( btn );
			if (no < 0)
				return;

			var dialog = new PopupColor( no, this );
			dialog.EventDuplex += new PopupColor.EventDuplexHandler( event_Duplex );
			dialog.Owner = this;
			var dpi = Libs.GetDpi( Handle );
			var pt  = Mouse.GetPosition( this );
			var pos = PointToScreen( pt );
			// The screen position is in device pixels, so dividing by the DPI scale gives WPF
			// units; at 150% a point at x=300 puts the popup at Left=200.
			dialog.Left = pos.X / dpi.DpiScaleX;
			dialog.Top  = pos.Y / dpi.DpiScaleY;
			// A cancelled popup leaves every array and button unchanged.
			if(false == dialog.ShowDialog()) return;

			ColorBtns[no ].Set   (dialog.ColorCode, dialog.FaceName);
			ColorCode[no] =       dialog.ColorCode;
			FaceName[ no] =       dialog.FaceName;
			setResetBtn();
			}

		/// <summary>
		/// Veto used by the popup: for each other face, a matching name is checked before a
		/// matching color, and the first conflict found sets the warning and rejects the entry.
		/// </summary>
		private bool event_Duplex(object sender, DuplexEventArgs e)
			{
			for (int i = 0; i < 6; i++)
				if (i != e.No && e.FaceName == FaceName[i])
					{
					e.Message = string.Format( Properties.Resources.W_Name, FaceName[i] );
					return false;
					}
				else if(i != e.No && e.ColorCode == ColorCode[i])
					{
					e.Message=string.Format(Properties.Resources.W_Color, ColorCode[i]);
					return false;
					}

			return true;
			}

		/// <summary>
		/// The reset button is enabled only when the faces differ from both the World set and the
		/// Org set; a match with either set leaves nothing to reset to.
		/// </summary>
		private void setResetBtn()
			{
			bool update = false;
			bool reset  = false;
			for (int i = 0; i < 6; i++)
				{
				if (World_FaceName[i] != FaceName[i] || World_ColorCode[i] != ColorCode[i])
					update = true;
				if(Cube.FaceName_Org[i] != FaceName[i] || Cube.ColorCode_Org[i] != ColorCode[i])
					reset  = true;
				}

			resetBtn.IsEnabled = update && reset;
			}

		/// <summary>
		/// Maps a color button to its face index by control name, so renaming a button in XAML
		/// makes its click do nothing.
		/// </summary>
		private int GetColorNo(Button? btn)
			{
			if (btn == null)
				return -1;

			int no = -1;
			if ("color1Btn" == btn.Name) no = 0;
			if ("color2Btn" == btn.Name) no = 1;
			if ("color3Btn" == btn.Name) no = 2;
			if ("color4Btn" == btn.Name) no = 3;
			if ("color5Btn" == btn.Name) no = 4;
			if ("color6Btn" == btn.Name) no = 5;
			return no;
			}

		private void setColorBtn()
			{
			for (int i = 0; i < ColorBtns.Length; i++)
				ColorBtns[i].Set( ColorCode[i], FaceName[i] );
			}

		/// <summary>
		/// 初期色にする
		/// Ctrlキーが押されていれば色も初期色にする
		/// </summary>
		private void resetBtn_Click(object sender, RoutedEventArgs e)
			{
			// Without Ctrl both names and colors return to the World set, and with Ctrl to the Org
			// set.
			if (Keyboard.Modifiers != ModifierKeys.Control)
				{
				Array.Copy( World_FaceName,  FaceName,  6 );
				Array.Copy( World_ColorCode, ColorCode, 6 );
				}
			else
				{
				Array.Copy( Cube.FaceName_Org,  FaceName,  6 );
				Array.Copy( Cube.ColorCode_Org, ColorCode, 6 );
				}
			// Brushes and image numbers are rebuilt from the Cube for the restored colors, so
			// edits to custom images are dropped as well.
			for (int i = 0; i < 6; i++)
				{
				FaceBrush[i]   = Cube.FaceBlock( ColorCode[i], i );
				CustomImage[i] = Cube.GetImageNo( i );
				}
			setColorBtn();
			resetBtn.IsEnabled = false;
			}

		private void btnMic_Click(object sender, RoutedEventArgs e)
			{
			// Shift+click calls RuleUpdate in place of switching listening; in both cases the
			// button and the saved Listen flag then follow the current state.
			if(ModifierKeys.Shift == Keyboard.Modifiers)
				{
				// Test
				App.VListen.RuleUpdate( true, false );          // Dictation ON
				}
			else
				App.VListen.SetState( !App.VListen.Active );    // 音声入力のON/OFF
			mic.IsDisable = !App.VListen.Active;
			Properties.Settings.Default.Listen = App.VListen.Active;
			}

		private void OkBtn_Click(object sender, RoutedEventArgs e)
			{
			// The selected item is assumed non-null; UpdateCombo always leaves a matching entry
			// selected once the combo has loaded.
			MainWindow.BackColor = Properties.Settings.Default.BackColor = ( backColCmb.SelectedItem as ColorData )!.Code;
			Properties.Settings.Default.Speed   = sliderSpeed.Value;

			if (App.isWinMode)
				{
				// Only a real change of the frame option brings up the notice that it applies next
				// time.
				if (frameBox.IsChecked == true && !App.NoFrame || frameBox.IsChecked != true && App.NoFrame)
					MsgBox.Show( this, Properties.Resources.M_Frame + "\n" + Properties.Resources.M_Next,
								 Title, MessageBoxButton.OK, MessageBoxImage.Information );
				Properties.Settings.Default.FrameBox = frameBox.IsChecked == true;
				}

			bool update = false;
			// Colors are written back all together, and only when at least one face differs from
			// the Cube.
			for (int i = 0; i < 6; i++)
				if (ColorCode[i] != Cube.ColorCode[i])
					{ update = true; break; }
			if (update)
				{
				for (int i = 0; i < 6; i++)
					Properties.Settings.Default.ColorCode[i] = Cube.ColorCode[i] = ColorCode[i];
				IsAllFace = true;
				}

			update = false;
			for (int i = 0; i <  6; i++)
				if (CustomImage[i] != Cube.GetImageNo( i ) || CustomImage[i] >= 22)
					{ update = true; break; }
			if(update)
				{
				for (int i = 0; i < 6; i++)
					{
					Properties.Settings.Default.CustomImage[i] = Cube.CustomImage[i] = CustomImage[i];
					Cube.UpdateMyImage( i, Properties.Settings.Default.vImageList[i] );
					}
				IsAllFace = true;
				// Sets PatternNo to 12 in both the Cube and the settings whenever images are
				// rewritten.
				Properties.Settings.Default.PatternNo = Cube.PatternNo = 12;
				}

			// 音声用面名称
			bool change = false;
			// Each voice command must be renamed before the old saved name is overwritten below.
			// The command is looked up by its side too, so a name another face had a moment ago, as
			// in a swap, does not pick that face's command.
			for (int i = 0; i < 6; i++)
				{
				if (Properties.Settings.Default.FaceName[i] != FaceName[i])
					{
					var data = App.VListen.Commands.Find( d => d.Voice == Properties.Settings.Default.FaceName[i] && d.Side == i );
					if (data != null)
						{
						data.Voice = FaceName[i];
						change = true;
						}
					}
				Properties.Settings.Default.FaceName[i] = Cube.FaceName[i] = FaceName[i];
				}

			// The voice rules are rebuilt once, after all renames, and only if a command was
			// renamed.
			if (change)
				App.VListen.UpdateRule( Properties.Settings.Default.Listen );
			// Called last, after names, colors and images are all stored in the Cube.
			Cube.UpdateTable();
			DialogResult = true;
			}

		private void backColorCmb_Loaded(object sender, RoutedEventArgs e)
			{
			backColCmb.ItemsSource = App.ColorList;
			UpdateCombo( MainWindow.BackColor );
			}

		/// <summary>
		/// Selects the list entry with this color; an unknown color is appended as an unnamed
		/// entry.
		/// </summary>
		private void UpdateCombo( Color code )
			{
			backColCmb.SelectedItem = App.ColorList.Find( s => s.Code == code);
			if(backColCmb.SelectedItem != null)
				return;

			App.ColorList.Add( new ColorData( code, "" ) );
			// Clearing and resetting ItemsSource makes the combo read the list again and show the
			// new entry; FindLast picks the entry just added.
			backColCmb.ItemsSource = null;
			backColCmb.ItemsSource = App.ColorList;
			backColCmb.SelectedItem = App.ColorList.FindLast( s => s.Code == code );
			}

		private void backColCmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
			{
			if(!_selectChange) return;

			if (_colorPick?.IsVisible == true)
				_colorPick.Close();
			}

		/// <summary>
		/// A click while the picker is open only sends it the current color again, so at most one
		/// picker is open at a time.
		/// </summary>
		private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
			{
			ColorData? cmbData = backColCmb.SelectedItem as ColorData;
			if (_colorPick?.IsVisible == true)
				{
				_colorPick.setData( backColCmb, Properties.Resources.L_BColor, cmbData!.Code);
				return;
				}
			_colorPick = new ColorPickDlg( this );
			_colorPick.setData( backColCmb, Properties.Resources.L_BColor, cmbData!.Code );
			_colorPick.Closed      += colorPick_Closed;
			_colorPick.EventColorOK += colorPick_EventColorOK;
			_colorPick.Show();
			}

		private void colorPick_EventColorOK(object sender, EventColorPickerArgs e)
			{
			_selectChange = false;
			UpdateCombo( e.color );
			_selectChange = true;
			}

		private void colorPick_Closed(object? sender, EventArgs e)
			=> _colorPick = null;
		}
	}
