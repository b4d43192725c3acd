/*
 * Supporting types for a cube puzzle's face settings, centred on a popup window where the user
 * edits one face's name, colour and tile image. PopupColor copies the face's values from
 * SettingDlg, lists built-in patterns, previously used image files and an add tile, and repaints
 * the face brush through Cube.MakeImageBrush on every change. Its working image history is only
 * written back to Properties.Settings.Default.vImageList when OK is pressed. In that list the
 * first six entries hold the per-face images and the entries from index 6 onward hold the history.
 * ImageList items and ImageToBrushConverter supply the popup's image list, ButtonData keeps a face
 * button's colour and caption together, and SaverWindow changes key handling when running as a
 * screen saver.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;

using ControlLibrary;

namespace Cubicpuzzle
{
    /// <summary>
    /// Pairs a 3D model with the BlockFace3D it draws, so a hit visual can be traced back to its
    /// face.
    /// </summary>
    public class ModelVisual3DCube : ModelVisual3D
    {
        public BlockFace3D BlockFace { get; private set; }
        public ModelVisual3DCube ( BlockFace3D blockFace, GeometryModel3D geometryModel )
        {
            this.BlockFace = blockFace;
            this.Content = geometryModel;
        }
    }
    /// <summary>
    /// 画像の比較
    /// </summary>
    public class ImageComparer : IEqualityComparer<ImageData>
    {
        /// <summary>
        /// When true, Equals compares only file names, ignoring case; otherwise it defers to
        /// ImageData.Equals.
        /// </summary>
        private bool _file;

        public ImageComparer ( bool file=false )
        {
            _file = file;
        }
        /// <summary>
        /// Two nulls are equal and one null is unequal, so ImageData members are only read when
        /// both sides exist.
        /// </summary>
        public bool Equals ( ImageData x, ImageData y )
        {
            if( ( null == x ) && ( null == y ) )
            {
                return true;
            }
            else if( ( null == x ) || ( null == y ) )
            {
                return false;
            }

            if( _file )
            {
                return x.Name.Equals(y.Name,StringComparison.OrdinalIgnoreCase);
            }

            return x.Equals ( y );
        }
        /// <summary>
        /// The hash uses only the lower-cased name, so two items whose names differ only in case
        /// get the same hash, matching the file-name mode of Equals.
        /// </summary>
        public int GetHashCode ( ImageData obj )
        {
            return obj.Name.ToLower ().GetHashCode ();
        }
    }
    /// <summary>
    /// ポップアップパラメーター
    /// </summary>
    public class DuplexEventArgs
    {
        public int No { get; private set; }
        public string FaceName { get; private set; }
        public Color ColorCode { get; private set; }
        public string Message { get; set; } = string.Empty;

        public DuplexEventArgs ( int no, string name, Color color )
        {
            No = no;
            FaceName = name;
            ColorCode = color;
        }
    }
    /// <summary>
    /// 画像リストクラス
    /// </summary>
    public class ImageList
    {
        /// <summary>
        /// Shared by all items and set in PopupColor_Loaded; ColorCode below dereferences it, so
        /// items must not be drawn before a popup has loaded.
        /// </summary>
        public static PopupColor? Parent;
        /// <summary>
        /// Returns the item itself, so a binding on Data hands the whole ImageList, not one field,
        /// to a converter.
        /// </summary>
        public ImageList Data => this;
        public Color ColorCode => Parent!.ColorCode;
        public ImageData MyImageData { get; private set; }
        /// <summary>
        /// Built-in images use their table number, the plain tile is negative, history entries use
        /// 22 plus the face number, and the add tile uses Cube.AddTile.
        /// </summary>
        public int Index { get; private set; }
        public string Tip => MyImageData.Tip;
        public ImageList ( int no )
        {
            Index = no;
            // Cube.AddTile makes the add tile and any negative number the plain tile. Other
            // numbers index Cube.ImageFile, and an out-of-range number leaves MyImageData null.
            if( Cube.AddTile == no )
            {
                MyImageData = new ImageData ( string.Empty, Colors.Transparent, Properties.Resources.T_Add );
                return;
            }
            else if( 0 > no )
            {
                MyImageData = new ImageData ( string.Empty, Colors.Transparent, Properties.Resources.T_Plain );
                return;
            }
            if ( no < Cube.ImageFile.Count )
            {
                MyImageData = Cube.ImageFile.ElementAt ( no );
            }
        }
        /// <summary>
        /// Used for history entries, whose image comes from a file rather than from Cube.ImageFile.
        /// </summary>
        public ImageList ( int no, ImageData data )
        {
            Index = no;
            MyImageData = data;
        }
    }
    /// <summary>
    /// 塗色パネル
    /// </summary>
    public partial class PopupColor : Window
    {
        /// <summary>
        /// The clipboard file numbers run from 1 to MaxClip - 1, so at most 19 ClipImage files are
        /// tried.
        /// </summary>
        private const int MaxClip = 20;

        /// <summary>
        /// Sets the display order of the built-in images; the trailing -1 adds the plain tile after
        /// them.
        /// </summary>
        private static readonly int[] imageIndexs = { 0, 1, 2, 3, 4, 5, 6, 7, 11, 12, 9, 14, 15, 8, 13, 10, 16, 17, 18, 19, 20, 21, -1 };

        /// <summary>
        /// Returning false from a subscriber blocks OK; with several subscribers only the last
        /// one's return value counts, as usual for a multicast delegate.
        /// </summary>
        public delegate bool EventDuplexHandler ( object sender, DuplexEventArgs e );
        public event EventDuplexHandler? EventDuplex;

        private nint Handle => new System.Windows.Interop.WindowInteropHelper ( this ).Handle;

        public int ButtonNo { get; private set; }
        public SettingDlg setDlg { get; private set; }
        private ColorTheme _Theme = new ColorTheme ();
        private ColorPickDlg? _colorPick;
        /// <summary>
        /// A new list built from App.ColorList, so removing Transparent here leaves the shared list
        /// unchanged; UpdateCombo adds new colours to both lists itself.
        /// </summary>
        private List<ColorData> ColorCube = new List<ColorData> ( App.ColorList );

        /// <summary>
        /// The face's image number as it was on opening, kept so the Closing handler can restore
        /// it.
        /// </summary>
        private int CustomImage;
        public string FaceName{ get; private set; } = Properties.Resources.T_White;
        public Color ColorCode { get; private set; } = Colors.White;
        public Brush FaceBrush { get; private set; } = Brushes.White;
        public int ImageNo { get; private set; } = -1;
        /// <summary>
        /// A snapshot of the face image on opening; AfterImage is changed in place while browsing.
        /// </summary>
        private ImageData BeforImage;
        public ImageData AfterImage;

        /// <summary>
        /// Cleared while the colour picker updates the combo, so colorCmb_SelectionChanged does not
        /// react to that change.
        /// </summary>
        private bool _selectChange = true;

        /// <summary>
        /// imageProps is what the popup list shows, rebuilt from the fixed table, the history and
        /// the add tile; vImageList is the editable history.
        /// </summary>
        private List<ImageList> imageProps = new List<ImageList> ();
        private List<ImageData> vImageList = new List<ImageData> ();

        public PopupColor(int no, SettingDlg dlg)
        {
            InitializeComponent();
            Loaded += PopupColor_Loaded;
            Title = Properties.Resources.T_Confg;
            MouseLeftButtonDown += (s,e)=>DragMove();

            ButtonNo = no;
            setDlg = dlg;
            ColorCode = setDlg.ColorCode[no];
            FaceBrush = setDlg.FaceBrush[no];
            FaceName   = setDlg.FaceName[no];
            AfterImage= setDlg.MyImageData[no];
            BeforImage = new ImageData ( AfterImage );
            ImageNo = CustomImage = setDlg.CustomImage[no];
            // Entries past the first six are the history; with six or fewer entries the history
            // starts empty.
            int count = Properties.Settings.Default.vImageList.Count - 6;
            if ( 0 < count )
            {
                for ( int i = 0; i < count; i++ )
                {
                    ImageData data = Properties.Settings.Default.vImageList[6 + i];
                    vImageList.Add ( new ImageData ( data ) );
                }
            }

            // A number of 22 or more means a custom image, and Ctrl+click on the image button then
            // opens the mask dialog, so the tooltip says so.
            if ( 22 <= ImageNo )
            {
                imageBtn.ToolTip = Properties.Resources.T_Mask;
            }
            Closing += new System.ComponentModel.CancelEventHandler ( (s,e)=>
            {
                // CustomImage and MyImageData for this face are written while the user browses, so
                // closing without OK puts both back. DialogResult is still unset here on such a close.
                if( true != DialogResult )
                {
                    setDlg.CustomImage[ButtonNo] = CustomImage;
                    setDlg.MyImageData[ButtonNo] = BeforImage;
                }
            });
        }

        /// <summary>
        /// Setting Parent here makes every ImageList item take its colour from this popup.
        /// </summary>
        private void PopupColor_Loaded ( object sender, RoutedEventArgs e )
        {
            _Theme.Setup(null, false, true, true);
            System.Windows.Interop.HwndSource.FromHwnd ( Handle )?.AddHook ( new System.Windows.Interop.HwndSourceHook ( WndProc ) );
            nameTxt.Text = FaceName;

            // Transparent is not offered as a face colour.
            ColorCube.RemoveAll ( x => "Transparent" == x.Name );

            UpdateImageList ();
            imageList.ItemsSource = imageProps;
            ImageList.Parent = this;
        }

        /// <summary>
        /// ダークテーマプロシージャー
        /// </summary>
        private nint WndProc ( nint hwnd, int msg, nint wParam, nint lParam, ref bool handled )
        {
            Win32API.SystemMenu ( null, msg, wParam, ref handled );
            if( _Theme.CheckTheme ( this, msg, lParam, true ) )
            {
                handled = true;
            }
            return IntPtr.Zero;
        }
        /// <summary>
        /// Built-in and plain tiles match on ImageNo; history tiles all share the index 22 plus the
        /// face number, so they are matched by comparing images. No match gives -1 and clears the
        /// selection.
        /// </summary>
        private void SelectImage ()
        {
            // 1. 条件に一致する項目の「インデックス」をリストの中から探す

            int foundIndex = imageProps.FindIndex (n =>
            {
                if ( 22 > n.Index ) // システム画像
                {
                    return ImageNo == n.Index;
                }
                else if ( Cube.AddTile == n.Index )   // 追加ボタン
                {
                    return false;
                }
                return AfterImage.Equals ( n.MyImageData );
            } );

            // 2. コントロールの SelectedIndex にインデックスを代入する
            imageList.SelectedIndex = foundIndex;
        }
        /// <summary>
        /// History entries whose file no longer exists are left out of the list but stay in
        /// vImageList, so they are still saved on OK.
        /// </summary>
        private void UpdateImageList ()
        {
            imageProps.Clear ();
            for ( int i = 0; i < imageIndexs.Length; i++ )
            {
                imageProps.Add ( new ImageList ( imageIndexs[i] ) );
            }

            foreach( ImageData data in vImageList )
            {
                if( false == File.Exists ( data.Name ) )
                {
                    continue;
                }
                imageProps.Add ( new ImageList ( 22 + ButtonNo, data ) );
            }

            imageProps.Add ( new ImageList ( Cube.AddTile ) );
        }
        /// <summary>
        /// With the popup open, + or A adds an image file; with it closed, Ctrl+V adds the
        /// clipboard image.
        /// </summary>
        protected override void OnKeyDown ( KeyEventArgs e )
        {
            if( true == popUp.IsOpen )
            {
                if( ( Key.Add == e.Key ) || ( Key.A == e.Key ) )
                {
                    AddImageFile ();
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                if( ( Keyboard.Modifiers == ModifierKeys.Control ) && ( Key.V == e.Key ) )
                {
                    AddClipBord ();
                    e.Handled = true;
                    return;
                }
            }
            base.OnKeyDown(e);
        }
        /// <summary>
        /// Any open colour picker is closed first. Ctrl on a custom image opens the mask dialog
        /// instead of the popup. Before opening, the list is rebuilt and the current image
        /// selected; the popup is still closed then, so imageList_SelectionChanged ignores that
        /// selection.
        /// </summary>
        private void ImageBtn_Click ( object sender, RoutedEventArgs e )
        {
            if ( null == _colorPick )
            {
            }
            else if ( _colorPick.IsVisible )
            {
                _colorPick.Close();
            }
            if( ( Keyboard.Modifiers == ModifierKeys.Control ) && ( 22 <= ImageNo ) )
            {
                UpdateImageMask ();
                return;
            }
            if( false == popUp.IsOpen )
            {
                UpdateImageList ();
                imageList.Items.Refresh ();
                SelectImage ();
            }
            popUp.IsOpen = !popUp.IsOpen;
        }
        /// <summary>
        /// On OK the mask is applied to AfterImage in place and the face repainted; any history
        /// entry equal to the result is removed and a copy inserted at the front, so it appears
        /// once as the newest item.
        /// </summary>
        private void UpdateImageMask ()
        {
            ImageMask dlg = new ImageMask(this);
            if ( true != dlg.ShowDialog () )
            {
                return;
            }
            AfterImage.Set ( dlg.Mask );
            UpdateImage ();
            int index = vImageList.FindIndex ( item => item.Equals ( AfterImage ) );
            if ( 0 <= index )
            {
                vImageList.RemoveAt ( index );
            }
            vImageList.Insert(0, new ImageData(AfterImage));
        }
        /// <summary>
        /// After the name and EventDuplex checks, this writes the face's image into its settings
        /// slot, spreads it to other faces, clears slots whose custom image has left the history,
        /// and rewrites the history after the six face slots before closing with a true result.
        /// </summary>
        private void OkBtn_Click ( object sender, RoutedEventArgs e )
        {
            bool cntrl = ( ModifierKeys.Control == Keyboard.Modifiers );
            FaceName = nameTxt.Text.Trim();
            if( string.IsNullOrEmpty ( FaceName ) )
            {
                MsgBox.Show (this,Properties.Resources.E_Empty,Title,MessageBoxButton.OK,MessageBoxImage.Warning );
                nameTxt.Focus ();
                return;
            }

            if ( null != EventDuplex )
            {
                DuplexEventArgs arg = new DuplexEventArgs(ButtonNo,FaceName,ColorCode);
                if( false == EventDuplex ( this, arg ) )
                {
                    MsgBox.Show ( this, arg.Message, Title, MessageBoxButton.OK, MessageBoxImage.Warning );
                    return;
                }
            }
            // A custom image moves to the front of the history only if it is already there.
            if( 22 <= ImageNo )
            {
                int index = vImageList.FindIndex ( item => item.Equals ( AfterImage ) );
                if( 0 <= index )
                {
                    vImageList.RemoveAt ( index );
                    vImageList.Insert ( 0, new ImageData ( AfterImage ) );
                }
                Properties.Settings.Default.vImageList[ButtonNo].Copy(AfterImage);
                // Without Ctrl, only other faces already showing an equal image are refreshed;
                // with Ctrl, every other face takes this custom image.
                for ( int i = 0; i < 6; i++ )
                {
                    if( ButtonNo == i )
                    {
                        continue;
                    }
                    ImageData data = Properties.Settings.Default.vImageList[i];
                    if( !cntrl )
                    {
                        if ( !data.Equals ( AfterImage ) )
                        {
                            continue;
                        }
                    }
                    setDlg.CustomImage[i] = 22 + i;
                    setDlg.MyImageData[i].Copy ( AfterImage );
                    Properties.Settings.Default.vImageList[i].Copy ( AfterImage );
                }
            }
            else
            {
                // A built-in pattern needs no file, so the slot is cleared; with Ctrl every other
                // face takes the same pattern number and a cleared image.
                Properties.Settings.Default.vImageList[ButtonNo].Set(string.Empty, Colors.Transparent );
                if( cntrl )
                {
                    for ( int i = 0; i < 6; i++ )
                    {
                        if( ButtonNo == i )
                        {
                            continue;
                        }
                        setDlg.CustomImage[i] = ImageNo;
                        setDlg.MyImageData[i].Set ( string.Empty, Colors.Transparent );
                        Properties.Settings.Default.vImageList[i].Set ( string.Empty, Colors.Transparent );
                    }
                }
            }
            // A face whose stored custom image is no longer in the history, for example after
            // deletion, falls back to -1 and an empty slot.
            for ( int i = 0; i < 6; i++ )
            {
                ImageData data = Properties.Settings.Default.vImageList[i];
                if( string.IsNullOrEmpty( data.Name ) )
                {
                    continue;
                }
                else if ( 0 <= vImageList.FindIndex ( item => item.Equals(data) ) )
                {
                    continue;
                }
                setDlg.CustomImage[i] = -1;
                Properties.Settings.Default.vImageList[i].Set ( string.Empty, Colors.Transparent );
            }
            // The settings list is cut to the six face slots and the history appended; with three
            // history entries the list ends with nine entries.
            while ( Properties.Settings.Default.vImageList.Count > 6 )
            {
                Properties.Settings.Default.vImageList.RemoveAt ( 6 );
            }
            foreach( ImageData data in vImageList )
            {
                Properties.Settings.Default.vImageList.Add ( new ImageData ( data ) );
            }
            DialogResult = true;
        }

        /// <summary>
        /// コンボボックス初期化
        /// </summary>
        private void colorCmb_Loaded ( object sender, RoutedEventArgs e )
        {

            colorCmb.ItemsSource = ColorCube;
            UpdateCombo ( ColorCode );
        }
        /// <summary>
        /// If no combo entry has this colour, an unnamed entry is added to both colour lists and
        /// ItemsSource is reset so the combo shows it; FindLast then selects the new entry.
        /// </summary>
        private void UpdateCombo ( Color code )
        {
            colorCmb.SelectedItem = ColorCube.Find ( s => ( s.Code == code ) );
            if( null != colorCmb.SelectedItem )
            {
                return;
            }
            ColorCube.Add ( new ColorData ( code, "" ) );
            colorCmb.ItemsSource = null;
            colorCmb.ItemsSource = ColorCube;
            colorCmb.SelectedItem = ColorCube.FindLast ( s => ( s.Code == code ) );
            App.ColorList.Add ( new ColorData ( code, "" ) );
        }
        /// <summary>
        /// 着色(Combo)
        /// </summary>
        private void colorCmb_SelectionChanged ( object sender, SelectionChangedEventArgs e )
        {
            if( false == _selectChange )
            {
                return;
            }
            if (null == _colorPick)
            {
            }
            else if (_colorPick.IsVisible)
            {
                _colorPick.Close();
            }
            ColorData data = colorCmb.SelectedItem as ColorData;
            ColorCode = data.Code;
            UpdateImage ();
            return;
        }

        /// <summary>
        /// Only acts while the popup is open, so selections made by code before opening or after
        /// closing do nothing. The popup closes before the work, so resetting the selection for the
        /// add tile re-enters this handler and returns at once.
        /// </summary>
        private void imageList_SelectionChanged ( object sender, SelectionChangedEventArgs e )
        {
            if( !popUp.IsOpen )
            {
                return;
            }
            popUp.IsOpen = false;

            int index = imageList.SelectedIndex;
            int no = ( index < 0 ) ? -1 : imageProps[index].Index;
            if( Cube.AddTile == no )
            {
                imageList.SelectedIndex = -1;
                AddImageFile ();
                return;
            }
            ImageNo = no;
            setDlg.CustomImage[ButtonNo] = ImageNo;
            // Any history item is stored as 22 plus this face's number, and its image is copied
            // into AfterImage.
            if( 22 <= ImageNo )
            {
                ImageNo = 22 + ButtonNo;
                setDlg.CustomImage[ButtonNo] = ImageNo;
                AfterImage.Copy( imageProps[index].MyImageData );
            }
            UpdateImage ();
            imageBtn.ToolTip = ( 22 <= ImageNo ) ? Properties.Resources.T_Mask : Properties.Resources.T_Selpat;
        }
        /// <summary>
        /// ブラシの更新
        /// </summary>
        private void UpdateImage ()
        {
            imageBtn.Background = FaceBrush = Cube.MakeImageBrush ( ImageNo, ColorCode, AfterImage );
        }
        /// <summary>
        /// Makes the file this face's custom image with a transparent colour and repaints it;
        /// picker requests the mask dialog.
        /// </summary>
        private void UpdateImage ( string file ,bool picker )
        {
            ImageNo = 22 + ButtonNo;
            setDlg.CustomImage[ButtonNo] = ImageNo;
            AfterImage.Set ( file, Colors.Transparent );
            UpdateImage ();
            // With Ctrl, the mask dialog's OK also moves the image to the front of the history.
            // The file is then added to the front only if it is not already there, so a cancelled
            // mask dialog still leaves it in the history.
            if( picker )
            {
                UpdateImageMask ();
            }
            int index = vImageList.FindIndex ( item => item.Equals ( AfterImage ) );
            if ( 0 > index )
            {
                vImageList.Insert ( 0, new ImageData ( AfterImage ) );
            }
            imageBtn.ToolTip = ( 22 <= ImageNo ) ? Properties.Resources.T_Mask : Properties.Resources.T_Selpat;
        }
        /// <summary>
        /// 画像ファイル追加
        /// </summary>
        private void AddImageFile ()
        {
            bool picker = ( Keyboard.Modifiers == ModifierKeys.Control );
            try
            {
                OpenFileDialog dlg = new OpenFileDialog
                {
                    Title = Properties.Resources.M_Select,
                    CheckFileExists = true,
                    CheckPathExists = true,
                    Filter = Properties.Resources.E_FILESAVE
                };
                if ( false == dlg.ShowDialog () )
                {
                    return;
                }
                UpdateImage ( dlg.FileName, picker );
            }
            catch ( Exception )
            {
            }
        }
        /// <summary>
        /// The bitmap is saved as the first free ClipImage file in App.WorkPath and then always
        /// passes through the mask dialog. If every numbered file exists, dest stays empty, the
        /// FileStream constructor throws and the error tip is shown.
        /// </summary>
        private void AddClipBord ()
        {
            BitmapSource? bitmapSource = GetClipboardBitmapDIBExcel ();
            if( null == bitmapSource )
            {
                MsgBox.PopupTip ( this, Properties.Resources.E_ClipData, System.Windows.Controls.Primitives.PlacementMode.Center, 2000, 12 );
                return;
            }
            // 次の空きファイル名を取得
            string dest = string.Empty;
            for ( int fileNo = 1; fileNo < MaxClip; fileNo++ )
            {
                string file = Path.Combine ( App.WorkPath, string.Format ( "ClipImage{0}.png", fileNo ) );
                if ( File.Exists ( file ) )
                {
                    continue;
                }
                dest = file;
                break;
            }
            try
            {
                using ( FileStream fs = new FileStream ( dest, FileMode.Create ) )
                {
                    PngBitmapEncoder encoder = new PngBitmapEncoder ();
                    encoder.Frames.Add ( BitmapFrame.Create ( bitmapSource ) );
                    encoder.Save ( fs );
                }
                UpdateImage ( dest, true );
            }
            catch ( Exception ex )
            {
                MsgBox.PopupTip ( this, Properties.Resources.E_ClipData+"\n" + ex.Message, System.Windows.Controls.Primitives.PlacementMode.Center, 2000, 12 );
            }
        }
        /// <summary>
        /// Excelのクリップボードにある画像を取得
        /// </summary>
        private BitmapSource? GetClipboardBitmapDIBExcel ()
        {
            if( Clipboard.GetData("PNG") is MemoryStream pngStream )
            {
                return BitmapFrame.Create ( pngStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad );
            }

            // データオブジェクトの取得
            IDataObject? dataObject = Clipboard.GetDataObject ();
            if ( null == dataObject )
            {
                return ( null );
            }

            // MemoyStreamにDIBを取得
            MemoryStream? memoryStream = dataObject.GetData ( "DeviceIndependentBitmap" ) as MemoryStream;
            if ( null == memoryStream )
            {
                return ( null );
            }
            // 透過情報の持っているか？
            byte[] bytes = memoryStream.ToArray ();
            // Byte 14 of a DIB is the low byte of the BITMAPINFOHEADER bit count, so 24 gives true
            // and 32 gives false.
            bool noAlpha = ( bytes[14] < 32 );
            BitmapSource bitmapSource = Clipboard.GetImage ();

            // ExcelかDocxのイメージか？ あるいは32bpp未満は変換する
            if ( noAlpha || IsExcel () )
            {
                return new FormatConvertedBitmap ( bitmapSource, PixelFormats.Bgr32, null, 0 );
            }

            return ( bitmapSource );
        }
        /// <summary>
        /// Returns true when any clipboard format is EnhancedMetafile, going only by that format.
        /// </summary>
        private bool IsExcel ()
        {
            IDataObject? dataObject = Clipboard.GetDataObject ();
            if ( null == dataObject )
            {
                return ( false );
            }

            // クリップボードの全てのフォーマットを調査
            foreach ( var format in dataObject.GetFormats () )
            {
                if ( format == "EnhancedMetafile" )
                {
                    return ( true );
                }
            }
            return ( false );
        }

        /// <summary>
        /// 色見本ウインドウ呼び出し
        /// </summary>
        private void Label_MouseLeftButtonDown ( object sender, MouseButtonEventArgs e )
        {
            ColorData? data = colorCmb.SelectedItem as ColorData;

            if ( null == _colorPick )
            {
            }
            else if ( _colorPick.IsVisible )
            {
                _colorPick.setData ( colorCmb, Properties.Resources.L_SColor, data.Code );
                return;
            }

            _colorPick = new ColorPickDlg ( this );
            _colorPick.setData ( colorCmb, Properties.Resources.L_SColor, data.Code );
            _colorPick.Closed += colorPick_Closed;
            _colorPick.EventColorOK += colorPick_EventColorOK;
            _colorPick.Show ();
        }
        /// <summary>
        /// カラー設定
        /// </summary>
        private void colorPick_EventColorOK ( object sender, EventColorPickerArgs e )
        {
            _selectChange = false;
            UpdateCombo ( e.color );
            ColorData? data = colorCmb.SelectedItem as ColorData;
            ColorCode = data.Code;
            UpdateImage ();

            _selectChange = true;
        }
        private void colorPick_Closed ( object? sender, EventArgs e )
        {
            _colorPick = null;
        }

        /// <summary>
        /// Marks every right-button release inside the list as handled, so it goes no further to
        /// the list or its items.
        /// </summary>
        private void imageList_PreviewMouseRightButtonUp ( object sender, MouseButtonEventArgs e )
        {
            e.Handled = true;
        }

        /// <summary>
        /// コンテキストメニュー
        /// </summary>
        private void ContextMenu_Opened ( object sender, RoutedEventArgs e )
        {
            ContextMenu? menu = sender as ContextMenu;
            if( null == menu ) return;

            ImageList? data = menu.Tag as ImageList;
            if( null == data ) return;

            if ( Cube.AddTile == data.Index )
            {
                menu.Visibility = Visibility.Hidden;
            }
            else if( 22 > data.Index ) // システム画像
            {
                menu.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// 該当画像を削除
        /// </summary>
        private void DeleteItem_Click ( object sender, RoutedEventArgs e )
        {
            ContextMenu? menu = ControlLibrary.Libs.FindAncestor<ContextMenu>((MenuItem)sender);
            if( null == menu ) return;

            ImageList? data = menu.Tag as ImageList;
            if ( null == data ) return;

            ImageData? find = vImageList.Find ( n => n.Equals ( data.MyImageData ) );
            if ( null == find )
            {
                return;
            }
            App.UnusedFile ( find.Name );
            vImageList.Remove ( find );
            imageProps.Remove ( data );
            imageList.Items.Refresh ();
        }
    }

    /// <summary>
    /// 画像コンボボックスのバインド用
    /// </summary>
    public class ImageToBrushConverter : IValueConverter
    {
        /// <summary>
        /// value is an ImageList item, drawn with its index, the popup's colour and its image.
        /// </summary>
        public object Convert ( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            // value には選択されている項目（ImageList）が入ってくる
            ImageList data = value as ImageList;
            return Cube.MakeImageBrush ( data.Index,data.ColorCode, data.MyImageData );
        }

        public object ConvertBack ( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            throw new NotSupportedException ();
        }
    }
    /// <summary>
    /// アニメタイマー差し替え
    /// </summary>
    public class SaverWindow : MainWindow
    {
        public SaverWindow()
        {
        }
        /// <summary>
        /// In preview mode, other than as wallpaper, keys go to the base handler. As a screen saver
        /// any key shuts the application down; otherwise only E or Escape does.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if ( App.isPreview && !App.isWallpaper ) // プレビュー画面かスクリーンセーバーのメニューのプレビュー？
            {
                base.OnKeyDown(e);
                return;
            }
            if ( App.isSaver || (Key.E == e.Key) || (Key.Escape == e.Key))
            {
                Application.Current?.Shutdown();
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }
    }
    /// <summary>
    /// Keeps a face button's colour and name together and repaints the button whenever either
    /// changes.
    /// </summary>
    public class ButtonData
    {
        public Button button { get; private set; }
        public Color color { get; private set; }
        public string name { get; private set; }
        public string face { get; private set; }
        public Color Color 
        { 
            get => color; 
            set 
            {
                SetColor ( button, value );
                color = value;
            }
        }
        public string Name 
        {
            get=> name; 
            // The caption is the name's first character, so the name must be at least one
            // character long or Substring throws. The tooltip shows the face and the name in
            // parentheses.
            set
            {
                name = value; 
                button.Content = name.Substring( 0, 1 );
                button.ToolTip = face + "\n(" + name + ")";
            }
        }
        public ButtonData ( Button btn, Color col, string name, string face )
        {
            button = btn;
            color  = col;
            // face is set before Name because the Name setter reads face for the tooltip.
            this.face = face;
            Name   = name;

            SetColor ( button, color );
        }
        public void SetColor ( Button btn, Color color )
        {
            // The text colour comes from ColorCheck.chooseTextColor, so the caption stays readable
            // against the background.
            btn.Foreground = new SolidColorBrush(ColorCheck.chooseTextColor(color));
            btn.Background = new SolidColorBrush(color);
        }
        public void Set ( Color color, string name )
        {
            Color= color;
            Name=name;
        }
    }
}
