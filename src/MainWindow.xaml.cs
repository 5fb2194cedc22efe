using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Threading;
using log4net;
using System.Reactive.Linq;

using SXController.Config;
using SXController.Utility;
using SXController.Properties;

namespace SXController
{
    public partial class MainWindow : Window
    {
        #region Private Members
        private static readonly string s_notConnectString = "---";
        private InterceptKeyboard _interceptKeyboard;
        private ConfigData _cfg;
        private CgiCmd _cgi = new CgiCmd();
        private IDisposable _updateSettingDisposable;
        private Dictionary<int, string> _keyMap;
        private Dictionary<int, string> _keyMapDefault;
        private bool _isKeyUp = true;
        private bool _enableSelectLogin = true;
        private Task _keyDownTask = Task.CompletedTask;
        private int _loginCount;
        private Storyboard _sbBlinkAnim;
        #endregion

        public MainWindow()
        {
            InitializeComponent();
            InitializeLogger();
            InitializeInterceptKeyboard();
        }

        private void InitializeInterceptKeyboard()
        {
            _interceptKeyboard = new InterceptKeyboard();
            _interceptKeyboard.KeyDownEvent += OnInterceptKeyboardKeyDown;
            _interceptKeyboard.KeyUpEvent += OnInterceptKeyboardKeyUp;
            _interceptKeyboard.UnHook();
        }

        private void InitializeLogger()
        {
            LogUtil.Initialize();
            LogUtil.Rotation();
        }

        private bool InitializeCommander()
        {
            _cfg = ConfigDAO.Deserialize();
            if (_cfg == null)
            {
                MessageBox.Show(string.Format(Properties.Resources.MSG_FAILED_CONFIGFILE_READ, "config.json"),
                                Properties.Resources.CAPTION_SX800_CONTROLLER, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            _keyMapDefault = _cfg.KeyDownMap[0];
            _keyMap = _keyMapDefault;

            return true;
        }

        private void OnInterceptKeyboardKeyDown(object sender, InterceptKeyboard.OriginalKeyEventArg e)
        {
            if (CheckBox_UseKeyboard.IsChecked == false)
            {
                return;
            }
            if (_isKeyUp == false)
            {
                return;
            }
            _isKeyUp = false;
            KeyDownCommandExecute(e.KeyCode);
        }

        private void OnInterceptKeyboardKeyUp(object sender, InterceptKeyboard.OriginalKeyEventArg e)
        {
            if (CheckBox_UseKeyboard.IsChecked == false)
            {
                return;
            }
            _isKeyUp = true;
            KeyUpCommandExecute(e.KeyCode);
        }

        private void BlinkAnimStartOrStop(KeyDownMapName name)
        {
            BlinkAnimStop();

            if (name == KeyDownMapName.Default)
            {
                return;
            }
            _sbBlinkAnim = FindResource("BlinkAnimation") as Storyboard;

            DependencyObject target = null;
            switch (name)
            {
                case KeyDownMapName.AutoFocus:
                    target = _lblAFMode;
                    break;
                case KeyDownMapName.BackLight:
                    target = _lbBacklight;
                    break;
                case KeyDownMapName.HeatHaze:
                    target = _lbHeatHaze;
                    break;
                case KeyDownMapName.Defog:
                    target = _lbDefog;
                    break;
                case KeyDownMapName.NoiseReduction:
                    target = _lbNoizeReduction;
                    break;
                case KeyDownMapName.WideDynamicRange:
                    target = _lbWDR;
                    break;
                case KeyDownMapName.ImageStabilizer:
                    target = _lbIS;
                    break;
                case KeyDownMapName.OpticalFilter:
                    target = _lbOpticalFilter;
                    break;
                default:
                    break;
            }
            Storyboard.SetTarget(_sbBlinkAnim, target);
            _sbBlinkAnim.Begin();
        }

        private void BlinkAnimStop()
        {
            if (_sbBlinkAnim != null)
            {
                _sbBlinkAnim.Stop();
                _sbBlinkAnim = null;
            }
        }

        /// <summary>
        /// Switches the active key map for a key press and returns false when the key itself is a
        /// command in the current map. A key that picks the map already active toggles it back to
        /// map 0, the default. A key with no entry in KeyDownMap also falls back to map 0. The
        /// blink target always follows the map that ends up active.
        /// </summary>
        private bool ChangeKeyDownMapAndAnimation(int keyCode)
        {
            int keyMapCode = keyCode;

            try
            {
                // Same KeyCode
                if (_keyMap.ContainsKey(keyCode))
                {
                    return false;
                }
                // Same Keymap
                if (_cfg.KeyDownMap[keyCode] == _keyMap)
                {
                    _keyMap = _keyMapDefault;
                    keyMapCode = 0;
                }
                else
                {
                    _keyMap = _cfg.KeyDownMap[keyCode];
                }
            }
            catch (KeyNotFoundException)
            {
                _keyMap = _keyMapDefault;
                keyMapCode = 0;
            }
            // Blink animation
            BlinkAnimStartOrStop(_cfg.KeyDownMapName[keyMapCode]);
            return true;
        }

        /// <summary>
        /// Stops polling first, so setting reads do not run while a key command is in flight.
        /// Polling only restarts on key-up through KeyUpCommandExecute.
        /// </summary>
        private async void KeyDownCommandExecute(int keyCode)
        {
            try
            {
                StopUpdateSettingTimer();

                // This must run before the lookup below, because a map-selecting key changes
                // _keyMap first. For example, if key 65 selects a map that maps 65 to a command,
                // that command runs in the same press. If the new map has no entry for the key,
                // the lookup throws and the catch at the end swallows it.
                bool isChangeKeyMap = ChangeKeyDownMapAndAnimation(keyCode);

                CameraCommand cmd;
                // The return value is ignored. An unknown string leaves cmd at
                // default(CameraCommand), so whichever enum member is zero is what runs.
                Enum.TryParse<CameraCommand>(_keyMap[keyCode], out cmd);

                // The camera call runs on the thread pool so the UI stays responsive. Key-up waits
                // for it before sending the stop. The lines after the await continue on the
                // dispatcher thread.
                await (_keyDownTask = Task.Run(() =>
                {
                    switch (cmd)
                    {
                        case CameraCommand.PanLeft:
                            _cgi.PanLeft();
                            break;
                        case CameraCommand.PanRight:
                            _cgi.PanRight();
                            break;
                        case CameraCommand.TiltUp:
                            _cgi.TiltUp();
                            break;
                        case CameraCommand.TiltDown:
                            _cgi.TiltDown();
                            break;
                        case CameraCommand.PanLeftTiltUp:
                            _cgi.PanLeftTiltUp();
                            break;
                        case CameraCommand.PanLeftTiltDown:
                            _cgi.PanLeftTiltDown();
                            break;
                        case CameraCommand.PanRightTiltUp:
                            _cgi.PanRightTiltUp();
                            break;
                        case CameraCommand.PanRightTiltDown:
                            _cgi.PanRightTiltDown();
                            break;
                        case CameraCommand.ZoomIn:
                            _cgi.ZoomIn();
                            break;
                        case CameraCommand.ZoomOut:
                            _cgi.ZoomOut();
                            break;
                        case CameraCommand.FocusFar:
                            _cgi.FocusFar();
                            break;
                        case CameraCommand.FocusNear:
                            _cgi.FocusNear();
                            break;
                        case CameraCommand.AutoFocusModeOff:
                            _cgi.SetAutoFocusMode(AutoFocusMode.OFF);
                            break;
                        case CameraCommand.AutoFocusModeContinuous:
                            _cgi.SetAutoFocusMode(AutoFocusMode.Continuous);
                            break;
                        case CameraCommand.AutoFocusModeQuick:
                            _cgi.SetAutoFocusMode(AutoFocusMode.Quick);
                            break;
                        case CameraCommand.OnePushAutoFocus:
                            _cgi.OnePushAutoFocus();
                            break;
                        case CameraCommand.BacklightOff:
                            _cgi.SetBacklight(BacklightMode.OFF);
                            break;
                        case CameraCommand.Backlight1:
                            _cgi.SetBacklight(BacklightMode.Mode1);
                            break;
                        case CameraCommand.Backlight2:
                            _cgi.SetBacklight(BacklightMode.Mode2);
                            break;
                        case CameraCommand.HeatHazeOff:
                            _cgi.SetHeatHaze(HeatHazeMode.Off);
                            break;
                        case CameraCommand.HeatHaze1:
                            _cgi.SetHeatHaze(HeatHazeMode.Mode1);
                            break;
                        case CameraCommand.HeatHaze2:
                            _cgi.SetHeatHaze(HeatHazeMode.Mode2);
                            break;
                        case CameraCommand.HeatHaze3:
                            _cgi.SetHeatHaze(HeatHazeMode.Mode3);
                            break;
                        case CameraCommand.DefogOff:
                            _cgi.SetDefog(DefogMode.Off);
                            break;
                        case CameraCommand.Defog1:
                            _cgi.SetDefog(DefogMode.Mode1);
                            break;
                        case CameraCommand.Defog2:
                            _cgi.SetDefog(DefogMode.Mode2);
                            break;
                        case CameraCommand.Defog3:
                            _cgi.SetDefog(DefogMode.Mode3);
                            break;
                        case CameraCommand.NoiseReductionOff:
                            _cgi.SetNoiseReduction(NoiseReductionMode.Off);
                            break;
                        case CameraCommand.NoiseReductionNormal:
                            _cgi.SetNoiseReduction(NoiseReductionMode.Normal);
                            break;
                        case CameraCommand.NoiseReductionStrangth:
                            _cgi.SetNoiseReduction(NoiseReductionMode.Strangth);
                            break;
                        case CameraCommand.WideDynamicRangeOff:
                            _cgi.SetWideDynamicRange(WideDynamicRangeMode.OFF);
                            break;
                        case CameraCommand.WideDynamicRange1:
                            _cgi.SetWideDynamicRange(WideDynamicRangeMode.Mode1);
                            break;
                        case CameraCommand.WideDynamicRange2:
                            _cgi.SetWideDynamicRange(WideDynamicRangeMode.Mode2);
                            break;
                        case CameraCommand.ImageStabilizerOff:
                            _cgi.SetImageStabilizer(ImageStabilizerMode.Off);
                            break;
                        case CameraCommand.ImageStabilizerOIS:
                            _cgi.SetImageStabilizer(ImageStabilizerMode.OIS);
                            break;
                        case CameraCommand.ImageStabilizerEIS:
                            _cgi.SetImageStabilizer(ImageStabilizerMode.EIS);
                            break;
                        case CameraCommand.ImageStabilizerAuto:
                            _cgi.SetImageStabilizer(ImageStabilizerMode.Auto);
                            break;
                        case CameraCommand.OpticalFilterOff:
                            _cgi.SetOpticalFilter(OpticalFilterMode.Off);
                            break;
                        case CameraCommand.OpticalFilterVisibleLightCut:
                            _cgi.SetOpticalFilter(OpticalFilterMode.ModeVisibleLightCut);
                            break;
                        case CameraCommand.OpticalFilter4thFilter:
                            _cgi.SetOpticalFilter(OpticalFilterMode.Mode4th_Filter);
                            break;
                        case CameraCommand.StopPanTilt:
                        case CameraCommand.StopZoom:
                        case CameraCommand.StopFocus:
                        case CameraCommand.DigitalZoom:
                        default:
                            break;
                    }
                }));

                // レコード内にもキーマップが設定されていない場合、デフォルトのキーマップに戻す
                if (isChangeKeyMap == false)
                {
                    ChangeKeyDownMapAndAnimation(0);
                }

                // Pan, tilt, zoom and focus start continuous motion and are stopped on key-up, so
                // only setting changes trigger an immediate re-read.
                if (IsUpdateSetting(cmd))
                {
                    UpdateSetting();
                }
            }
            catch (KeyNotFoundException)
            {
                return;//対応キーがなければ無視
            }
        }

        /// <summary>
        /// Returns false for motion commands and true for everything else, including unparsed or
        /// default commands.
        /// </summary>
        private bool IsUpdateSetting(CameraCommand cmd)
        {
            bool rv = true;
            switch (cmd)
            {
                case CameraCommand.PanLeft:
                case CameraCommand.PanRight:
                case CameraCommand.TiltUp:
                case CameraCommand.TiltDown:
                case CameraCommand.PanLeftTiltUp:
                case CameraCommand.PanRightTiltUp:
                case CameraCommand.PanLeftTiltDown:
                case CameraCommand.PanRightTiltDown:
                case CameraCommand.ZoomIn:
                case CameraCommand.ZoomOut:
                case CameraCommand.FocusFar:
                case CameraCommand.FocusNear:
                    rv = false;
                    break;
            }
            return rv;
        }

        /// <summary>
        /// Runs the stop command mapped to the released key, once the key-down's command has been
        /// sent, so the stop can't reach the camera before the start. Keys with no KeyUpMap entry
        /// are ignored. Polling restarts either way, because key-down stopped it.
        /// </summary>
        private void KeyUpCommandExecute(int keyCode)
        {
            try
            {
                _keyDownTask.Wait();
                CameraCommand cmd;
                // As with key-down, an unparsed value leaves cmd at the zero member of the enum.
                // Only the three stop commands act here.
                Enum.TryParse<CameraCommand>(_cfg.KeyUpMap[keyCode], out cmd);
                switch (cmd)
                {
                    case CameraCommand.StopPanTilt:
                        _cgi.StopPanTilt();
                        break;
                    case CameraCommand.StopZoom:
                        _cgi.StopZoom();
                        break;
                    case CameraCommand.StopFocus:
                        _cgi.StopFocus();
                        break;
                }
            }
            catch (KeyNotFoundException)
            {
            }
            StartUpdateSettingTimer();
        }

        /// <summary>
        /// At most one polling subscription exists at a time. A non-null handle means polling is
        /// already running, and the call is a no-op with no immediate refresh.
        /// </summary>
        private void StartUpdateSettingTimer()
        {
            if (_updateSettingDisposable != null)
            {
                return;
            }

            // 前回までのカメラ設定状態
            UpdateSetting();

            var observable
                = Observable.Interval(TimeSpan.FromMilliseconds(_cfg.SettingUpdateInterval));
            _updateSettingDisposable = observable
                .ObserveOnDispatcher()
                .SubscribeOnDispatcher(DispatcherPriority.SystemIdle)
                .Subscribe((tick) =>
                {
                    UpdateSetting();
                });
        }

        /// <summary>
        /// Disposing ends the Interval subscription. Clearing the field lets
        /// StartUpdateSettingTimer create a new one.
        /// </summary>
        private void StopUpdateSettingTimer()
        {
            if (_updateSettingDisposable != null)
            {
                _updateSettingDisposable.Dispose();
                _updateSettingDisposable = null;
            }
        }

        /// <summary>
        /// Fire and forget. The camera reads run on the thread pool and the labels are written back
        /// through Dispatcher.Invoke. Overlapping calls can finish out of order, and the last one
        /// to finish wins. A read begun before a login is dropped.
        /// </summary>
        private void UpdateSetting()
        {
            int loginCount = _loginCount;
            Task.Run(() =>
            {
                // Command
                string afValue = _cgi.GetAutoFocusMode();
                string blValue = _cgi.GetBacklight();
                string hhValue = _cgi.GetHeatHaze();
                string dfValue = _cgi.GetDefog();
                string ndValue = _cgi.GetNoiseReduction();
                string drValue = _cgi.GetWideDynamicRange();
                string isValue = _cgi.GetImageStabilizer();
                string ofValue = _cgi.GetOpticalFilter();
                int ptSpeedValue = _cgi.GetPanTiltSpeed();

                Dispatcher.Invoke(() =>
                {
                    if (loginCount != _loginCount)
                    {
                        return;
                    }
                    _lblAFMode.Content = TransErrorString(afValue);
                    _lbBacklight.Content = TransErrorString(blValue);
                    _lbHeatHaze.Content = TransErrorString(hhValue);
                    _lbDefog.Content = TransErrorString(dfValue);
                    _lbNoizeReduction.Content = TransErrorString(ndValue);
                    _lbWDR.Content = TransErrorString(drValue);
                    _lbIS.Content = TransErrorString(isValue);
                    _lbOpticalFilter.Content = TransErrorString(ofValue);
                    // Zero or negative speeds are not shown, so the slider keeps its current
                    // value. ResetSetting sets it to 0 when there is no connection.
                    if (ptSpeedValue > 0)
                    {
                        _sliderPTSpeed.Value = ptSpeedValue;
                    }
                });
            });
        }

        /// <summary>
        /// Maps an empty reply to "---", the same marker ResetSetting uses for a missing
        /// connection. Null and any other text pass through unchanged.
        /// </summary>
        private string TransErrorString(string res)
        {
            if (res == string.Empty)
            {
                return s_notConnectString;
            }
            return res;
        }

        private void ResetSetting()
        {
            _lblAFMode.Content = s_notConnectString;
            _lbBacklight.Content = s_notConnectString;
            _lbHeatHaze.Content = s_notConnectString;
            _lbDefog.Content = s_notConnectString;
            _lbNoizeReduction.Content = s_notConnectString;
            _lbWDR.Content = s_notConnectString;
            _lbIS.Content = s_notConnectString;
            _lbOpticalFilter.Content = s_notConnectString;
            _sliderPTSpeed.Value = 0;
        }

        /// <summary>
        /// Polling starts before the global keyboard hook is attached. StopGUIPresentation undoes
        /// them in the reverse order.
        /// </summary>
        private void StartGUIPresentation()
        {
            StartUpdateSettingTimer();
            _interceptKeyboard.Hook();
        }

        private void StopGUIPresentation()
        {
            _interceptKeyboard.UnHook();
            StopUpdateSettingTimer();
        }

        /// <summary>
        /// Labels show "---" before anything else. If the config fails to load or the first login
        /// is cancelled, the window closes.
        /// </summary>
        private void OnMainWindowLoaded(object sender, RoutedEventArgs e)
        {
            ResetSetting();

            if (InitializeCommander() == false)
            {
                Close();
                return;
            }
            // Assigning ItemsSource here happens while _enableSelectLogin is still true, so any
            // SelectionChanged raised now would try to log in.
            _cmbCameraName.ItemsSource = _cfg.CameraList;
            if (LoginCamera(_cfg.LastCameraIndex) == false)
            {
                Close();
                return;
            }
            StartGUIPresentation();
        }

        /// <summary>
        /// Stops the hook and polling before saving. _cfg is null only when loading failed, and
        /// then nothing is written.
        /// </summary>
        private void OnMainWindowClosing(object sender, CancelEventArgs e)
        {
            StopGUIPresentation();

            if (_cfg != null)
            {
                ConfigDAO.Serialize(_cfg);
            }
        }

        /// <summary>
        /// ユーザーログイン処理
        /// </summary>
        /// <param name="selectCamera">今回選択しているカメラ</param>
        /// <returns>
        /// true  : 成功
        /// false : 失敗
        /// </returns>
        private bool LoginCamera(int selectCamera)
        {
            // Blocks _cmbCameraName_SelectionChanged while the dialog runs and while SelectedIndex
            // is set below, so those changes do not start a second login. If the dialog is
            // cancelled, the flag stays false and the caller closes the window.
            _enableSelectLogin = false;

            LoginWindow w = new LoginWindow();
            // The dialog calls Login_Login to try each login. A false result is meant to keep the
            // dialog open; that behavior is defined in LoginWindow.
            w.Login += Login_Login;
            w.Owner = this;
            w.CameraList = _cfg.CameraList;
            w.CurrentCameraIndex = selectCamera;
            w.CameraListCountMax = _cfg.CameraListCountMax;
            if (w.ShowDialog() != true)
            {
                return false;
            }

            _cfg.LastCameraIndex = w.CurrentCameraIndex;
            _cmbCameraName.SelectedIndex = w.CurrentCameraIndex;

            _enableSelectLogin = true;
            return true;
        }

        /// <summary>
        /// Logs out of any current camera and clears the labels before logging in, so the labels
        /// never show the previous camera's values. Any exception is reported, logged and turned
        /// into false.
        /// </summary>
        private bool Login_Login(CameraData arg)
        {
            try
            {
                _loginCount++;
                _cgi.Logout();

                // ログイン状態に依らず、Camera情報はリセット
                ResetSetting();

                _cgi.Login(arg.IpAddress, arg.Port, arg.UserName, arg.Password, arg.IPEndPoint);
            }
            catch (Exception err)
            {
                MessageBox.Show(Properties.Resources.MSG_FAILED_LOGIN, Properties.Resources.CAPTION_SX800_CONTROLLER, MessageBoxButton.OK, MessageBoxImage.Warning);
                LogUtil.Instance.Error(err.Message);
                LogUtil.Instance.Error(err.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reopens the dialog for the camera currently selected in the list. Cancelling it closes
        /// the main window.
        /// </summary>
        private void ButtonLogin_Click(object sender, RoutedEventArgs e)
        {
            StopGUIPresentation();

            if (LoginCamera(_cmbCameraName.SelectedIndex) == false)
            {
                Close();
                return;
            }

            StartGUIPresentation();
        }

        /// <summary>
        /// Switches camera directly with the stored credentials. Only a failed login falls back to
        /// the dialog, and cancelling that dialog closes the window.
        /// </summary>
        private void _cmbCameraName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_enableSelectLogin == false)
            {
                return;
            }
            StopGUIPresentation();

            // カメラの切替
            if (Login_Login(_cfg.CameraList[_cmbCameraName.SelectedIndex]) == true)
            {
                _cfg.LastCameraIndex = _cmbCameraName.SelectedIndex;
            }
            else
            {
                // ログインに失敗したら正しいパスワードを入れてもらう
                if (LoginCamera(_cmbCameraName.SelectedIndex) == false)
                {
                    Close();
                    return;
                }
            }

            StartGUIPresentation();
        }

        /// <summary>
        /// Sends the speed once the drag ends and restarts the polling that mouse-down stopped, so
        /// a poll does not reset the slider mid-drag.
        /// </summary>
        private void OnPTSpeedSliderPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            Slider slider = sender as Slider;
            _cgi.SetPanTiltSpeed((int)slider.Value);
            StartUpdateSettingTimer();
        }

        private void OnPTSpeedSliderPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            StopUpdateSettingTimer();
        }

        /// <summary>
        /// Pauses the hook and polling while the modal license window is open.
        /// </summary>
        private void OnLicenseButtonClick(object sender, RoutedEventArgs e)
        {
            StopGUIPresentation();
            LicenseWindow win = new LicenseWindow();
            win.Owner = this;
            win.ShowDialog();
            StartGUIPresentation();
        }

        /// <summary>
        /// Swallows keys so the arrow keys cannot move the slider without sending a speed to the
        /// camera.
        /// </summary>
        private void OnPTSpeedSliderPreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// These button handlers call the camera on the UI thread and show the raw reply. An empty
        /// reply stays empty here rather than becoming "---" as it does in UpdateSetting.
        /// </summary>
        private void AutoFocus_OFF_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetAutoFocusMode(AutoFocusMode.OFF);
            _lblAFMode.Content = _cgi.GetAutoFocusMode();
        }

        private void AutoFocus_Continuous_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetAutoFocusMode(AutoFocusMode.Continuous);
            _lblAFMode.Content = _cgi.GetAutoFocusMode();
        }

        private void AutoFocus_Quick_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetAutoFocusMode(AutoFocusMode.Quick);
            _lblAFMode.Content = _cgi.GetAutoFocusMode();
        }

        private void OnePushAF_Click(object sender, RoutedEventArgs e)
        {
            _cgi.OnePushAutoFocus();
        }

        private void Backlight_OFF_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetBacklight(BacklightMode.OFF);
            _lbBacklight.Content = _cgi.GetBacklight();
        }

        private void Backlight_Lv1_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetBacklight(BacklightMode.Mode1);
            _lbBacklight.Content = _cgi.GetBacklight();
        }

        private void Backlight_Lv2_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetBacklight(BacklightMode.Mode2);
            _lbBacklight.Content = _cgi.GetBacklight();
        }

        private void HeatHaze_OFF_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetHeatHaze(HeatHazeMode.Off);
            _lbHeatHaze.Content = _cgi.GetHeatHaze();
        }

        private void HeatHaze_Lv1_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetHeatHaze(HeatHazeMode.Mode1);
            _lbHeatHaze.Content = _cgi.GetHeatHaze();
        }

        private void HeatHaze_Lv2_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetHeatHaze(HeatHazeMode.Mode2);
            _lbHeatHaze.Content = _cgi.GetHeatHaze();
        }

        private void HeatHaze_Lv3_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetHeatHaze(HeatHazeMode.Mode3);
            _lbHeatHaze.Content = _cgi.GetHeatHaze();
        }

        private void Defog_OFF_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetDefog(DefogMode.Off);
            _lbDefog.Content = _cgi.GetDefog();
        }

        private void Defog_Lv1_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetDefog(DefogMode.Mode1);
            _lbDefog.Content = _cgi.GetDefog();
        }

        private void Defog_Lv2_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetDefog(DefogMode.Mode2);
            _lbDefog.Content = _cgi.GetDefog();
        }

        private void Defog_Lv3_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetDefog(DefogMode.Mode3);
            _lbDefog.Content = _cgi.GetDefog();
        }

        private void NoiseReduction_OFF_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetNoiseReduction(NoiseReductionMode.Off);
            _lbNoizeReduction.Content = _cgi.GetNoiseReduction();
        }

        private void NoiseReduction_Normal_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetNoiseReduction(NoiseReductionMode.Normal);
            _lbNoizeReduction.Content = _cgi.GetNoiseReduction();
        }

        private void NoiseReduction_Strength_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetNoiseReduction(NoiseReductionMode.Strangth);
            _lbNoizeReduction.Content = _cgi.GetNoiseReduction();
        }

        private void WDR_OFF_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetWideDynamicRange(WideDynamicRangeMode.OFF);
            _lbWDR.Content = _cgi.GetWideDynamicRange();
        }

        private void WDR_Lv1_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetWideDynamicRange(WideDynamicRangeMode.Mode1);
            _lbWDR.Content = _cgi.GetWideDynamicRange();
        }

        private void WDR_Lv2_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetWideDynamicRange(WideDynamicRangeMode.Mode2);
            _lbWDR.Content = _cgi.GetWideDynamicRange();
        }

        private void ImageStabilizer_OFF_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetImageStabilizer(ImageStabilizerMode.Off);
            _lbIS.Content = _cgi.GetImageStabilizer();
        }

        private void ImageStabilizer_OIS_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetImageStabilizer(ImageStabilizerMode.OIS);
            _lbIS.Content = _cgi.GetImageStabilizer();
        }

        private void ImageStabilizer_EIS_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetImageStabilizer(ImageStabilizerMode.EIS);
            _lbIS.Content = _cgi.GetImageStabilizer();
        }

        private void ImageStabilizer_Auto_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetImageStabilizer(ImageStabilizerMode.Auto);
            _lbIS.Content = _cgi.GetImageStabilizer();
        }

        private void OpticalFilter_OFF_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetOpticalFilter(OpticalFilterMode.Off);
            _lbOpticalFilter.Content = _cgi.GetOpticalFilter();
        }

        private void OpticalFilter_VLC_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetOpticalFilter(OpticalFilterMode.ModeVisibleLightCut);
            _lbOpticalFilter.Content = _cgi.GetOpticalFilter();
        }

        /// <summary>
        /// Applies a fixed set of defaults. Pan-tilt speed is not changed. UpdateSetting then
        /// refreshes every label.
        /// </summary>
        private void DefaultSetting_Click(object sender, RoutedEventArgs e)
        {
            _cgi.SetWideDynamicRange(WideDynamicRangeMode.OFF);
            _cgi.SetHeatHaze(HeatHazeMode.Off);
            _cgi.SetAutoFocusMode(AutoFocusMode.Quick);
            _cgi.SetBacklight(BacklightMode.OFF);
            _cgi.SetDefog(DefogMode.Off);
            _cgi.SetNoiseReduction(NoiseReductionMode.Normal);
            _cgi.SetImageStabilizer(ImageStabilizerMode.Auto);
            _cgi.SetOpticalFilter(OpticalFilterMode.Off);

            UpdateSetting();
        }

        /// <summary>
        /// Marks every key handled so focused controls do not also react. Key commands arrive only
        /// through the global hook.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            e.Handled = true;
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            base.OnPreviewKeyUp(e);
            e.Handled = true;
        }

        /// <summary>
        /// Zoom and focus buttons run for as long as the mouse is held. Each mouse-up sends the
        /// matching stop command.
        /// </summary>
        private void OnZoomTelePreviewMouseDown(object sender, RoutedEventArgs e)
        {
            _cgi.ZoomIn();
        }

        private void OnZoomTelePreviewMouseUp(object sender, RoutedEventArgs e)
        {
            _cgi.StopZoom();
        }

        private void OnZoomWidePreviewMouseDown(object sender, RoutedEventArgs e)
        {
            _cgi.ZoomOut();
        }

        private void OnZoomWidePreviewMouseUp(object sender, RoutedEventArgs e)
        {
            _cgi.StopZoom();
        }

        private void OnFocusNearPreviewMouseDown(object sender, RoutedEventArgs e)
        {
            _cgi.FocusNear();
        }

        private void OnFocusNearPreviewMouseUp(object sender, RoutedEventArgs e)
        {
            _cgi.StopFocus();
        }

        private void OnFocusFarPreviewMouseDown(object sender, RoutedEventArgs e)
        {
            _cgi.FocusFar();
        }

        private void OnFocusFarPreviewMouseUp(object sender, RoutedEventArgs e)
        {
            _cgi.StopFocus();
        }
    }
}
