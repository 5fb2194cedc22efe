/*
 * Login dialog for choosing, adding, editing or deleting saved camera entries, then logging in
 * with one. The caller must set CameraList, CurrentCameraIndex and CameraListCountMax before
 * showing it, because Window_Loaded reads CameraList directly. LoginWindowState decides which
 * buttons are enabled, and CanEdit decides whether login uses the stored entry or the text box
 * contents. The Login event handler does the actual connection; only when it returns true does the
 * dialog close with a true result and store new or edited data in CameraList.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using SXController.Config;
using SXController.Properties;

namespace SXController
{
    /// <summary>
    /// LoginWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// Button-enable states: an entry chosen, a new entry being typed, the chosen entry being
        /// edited, or nothing chosen.
        /// </summary>
        private enum LoginWindowState
        {
            SELECT,
            NEW,
            EDIT,
            UNSELECT
        };

        public LoginWindow()
        {
            InitializeComponent();
            SetCanEdit(false);
        }

        /// <summary>
        /// The caller's list is changed in place by edit, new and delete, so those changes are
        /// visible after the dialog closes.
        /// </summary>
        public ObservableCollection<CameraData> CameraList { get; internal set; }
        /// <summary>
        /// -1 means no entry is selected, which is also how a new entry is marked.
        /// </summary>
        public int CurrentCameraIndex { get; internal set; }
        public int CameraListCountMax { get; set; }
        private CameraData NewItemCameraData { get; set; }
        private bool CanEdit { get; set; }

        /// <summary>
        /// False when the list is missing or already at the limit; for example, with a limit of 5
        /// and 5 entries, New is disabled.
        /// </summary>
        public bool CanCreateNewCamera
        {
            get
            {
                if (CameraList == null) { return false; }
                if (CameraList.Count >= CameraListCountMax) { return false; }
                return true;
            }
        }

        /// <summary>
        /// The handler returns whether login succeeded. With several handlers attached, only the
        /// last handler's result is used.
        /// </summary>
        public event Func<CameraData, bool> Login;


        private void StateChange(LoginWindowState state)
        {
            switch(state)
            {
                case LoginWindowState.SELECT:
                    buttonLogin.IsEnabled = true;
                    buttonNew.IsEnabled = CanCreateNewCamera;
                    buttonEdit.IsEnabled = true;
                    buttonDelete.IsEnabled = true;
                    break;
                case LoginWindowState.NEW:
                    buttonLogin.IsEnabled = true;
                    buttonNew.IsEnabled = false;
                    buttonEdit.IsEnabled = false;
                    buttonDelete.IsEnabled = false;
                    break;
                case LoginWindowState.EDIT:
                    buttonLogin.IsEnabled = true;
                    buttonNew.IsEnabled = CanCreateNewCamera;
                    buttonEdit.IsEnabled = false;
                    buttonDelete.IsEnabled = true;
                    break;
                case LoginWindowState.UNSELECT:
                    buttonLogin.IsEnabled = false;
                    buttonNew.IsEnabled = CanCreateNewCamera;
                    buttonEdit.IsEnabled = false;
                    buttonDelete.IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// PasswordBox has no IsReadOnly, so the password box blocks input by turning off hit
        /// testing instead.
        /// </summary>
        private void SetCanEdit(bool canEdit)
        {
            CanEdit = canEdit;
            textBoxCameraName.IsEnabled = canEdit;
            textBoxUserName.IsEnabled = canEdit;
            textBoxPassword.IsEnabled = canEdit;
            textBoxIPAddress.IsEnabled = canEdit;
            textBoxPort.IsEnabled = canEdit;
            textBoxIPEndpoint.IsEnabled = canEdit;

            textBoxCameraName.IsReadOnly = !canEdit;
            textBoxUserName.IsReadOnly = !canEdit;
            // Without hit testing the box cannot be clicked, but it stays enabled or disabled
            // through IsEnabled above.
            textBoxPassword.IsHitTestVisible = canEdit;
            textBoxIPAddress.IsReadOnly = !canEdit;
            textBoxPort.IsReadOnly = !canEdit;
            textBoxIPEndpoint.IsReadOnly = !canEdit;
        }

        private void SetCameraData(CameraData data)
        {
            textBoxCameraName.Text = data.CameraName;
            textBoxUserName.Text = data.UserName;
            textBoxPassword.Password = data.Password;
            textBoxIPAddress.Text = data.IpAddress;
            textBoxPort.Text = data.Port;
            textBoxIPEndpoint.Text = data.IPEndPoint;
        }

        /// <summary>
        /// Builds a new object from the text boxes, so the stored entry is untouched until login
        /// succeeds.
        /// </summary>
        private CameraData GetCameraData()
        {
            return new CameraData{
                CameraName = textBoxCameraName.Text,
                UserName = textBoxUserName.Text,
                Password = textBoxPassword.Password,
                IpAddress = textBoxIPAddress.Text,
                Port = textBoxPort.Text,
                IPEndPoint = textBoxIPEndpoint.Text
            };
        }

        /// <summary>
        /// Requires CameraList to be non-null.
        /// </summary>
        private bool IsSafeCameraListIndex(int index)
        {
            if((0 <= index)&&(index < CameraList.Count))
            {
                return true;
            }
            return false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            cmbCameraList.ItemsSource = CameraList;
            // An empty list forces -1, and an out-of-range index on a non-empty list falls back to
            // 0. For example, index 7 with 3 entries becomes 0.
            if (CameraList.Count == 0)
            {
                CurrentCameraIndex = -1;
            }
            else if(!IsSafeCameraListIndex(CurrentCameraIndex))
            {
                CurrentCameraIndex = 0;
            }
            // Setting SelectedIndex can raise SelectionChanged, which loads the chosen entry into
            // the text boxes.
            cmbCameraList.SelectedIndex = CurrentCameraIndex;
            SetCanEdit(false);

            if (CameraList.Count == 0)
            {
                StateChange(LoginWindowState.UNSELECT);
            }
            else
            {
                StateChange(LoginWindowState.SELECT);
            }
        }

        private void cmbCameraList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(IsSafeCameraListIndex(cmbCameraList.SelectedIndex))
            {
                CurrentCameraIndex = cmbCameraList.SelectedIndex;
                SetCameraData(CameraList[CurrentCameraIndex]);
                SetCanEdit(false);
                StateChange(LoginWindowState.SELECT);
            }
            else
            {
                // With no valid selection, the fields are cleared by loading a blank CameraData.
                NewItemCameraData = new CameraData();
                SetCameraData(NewItemCameraData);
                SetCanEdit(false);
                StateChange(LoginWindowState.UNSELECT);
            }
        }

        private void ButtonLogin_Click(object sender, RoutedEventArgs e)
        {
            if(Login != null && CameraList != null)
            {
                // In view mode the stored entry is used as is, and the text boxes are not read.
                if(CanEdit == false)
                {
                    if (IsSafeCameraListIndex(CurrentCameraIndex))
                    {
                        if(Login(CameraList[CurrentCameraIndex]))
                        {
                            DialogResult = true;
                        }
                    }
                }
                else
                {
                    NewItemCameraData = GetCameraData();
                    // On failure nothing is stored and the dialog stays open.
                    if (Login(NewItemCameraData))
                    {
                        // Edit mode keeps a valid index, so the entry is replaced; New mode set
                        // the index to -1, so the entry is appended and becomes current.
                        if(IsSafeCameraListIndex(CurrentCameraIndex))
                        {
                            CameraList[CurrentCameraIndex] = NewItemCameraData;
                        }
                        else
                        {
                            CameraList.Add(NewItemCameraData);
                            CurrentCameraIndex = CameraList.Count - 1;
                        }
                        DialogResult = true;
                    }
                }
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void ButtonNew_Click(object sender, RoutedEventArgs e)
        {
            if(!CanCreateNewCamera)
            {
                MessageBox.Show(string.Format(SXController.Properties.Resources.MSG_OVER_REGIST_CAMERA, CameraListCountMax), SXController.Properties.Resources.CAPTION_SX800_CONTROLLER, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // Setting the index to -1 can fire SelectionChanged, which turns editing off and sets
            // UNSELECT. The two calls after it then switch to editing and NEW, so this order must
            // be kept.
            CurrentCameraIndex = -1;
            cmbCameraList.SelectedIndex = CurrentCameraIndex;
            SetCanEdit(true);
            StateChange(LoginWindowState.NEW);
        }

        private void ButtonEdit_Click(object sender, RoutedEventArgs e)
        {
            SetCanEdit(true);
            StateChange(LoginWindowState.EDIT);
        }

        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            if (IsSafeCameraListIndex(CurrentCameraIndex))
            {
                var result = MessageBox.Show(string.Format(SXController.Properties.Resources.MSG_CONFIRMATION_DELETE_CAMARA, CameraList[CurrentCameraIndex].ToString()), SXController.Properties.Resources.CAPTION_SX800_CONTROLLER, MessageBoxButton.OKCancel, MessageBoxImage.Information);
                if(result == MessageBoxResult.OK)
                {
                    CameraList.RemoveAt(CurrentCameraIndex);
                    // Moves the index back when the last item was removed. For example, deleting
                    // index 2 of 3 leaves index 1, and deleting the only entry leaves -1, which
                    // clears the fields through SelectionChanged.
                    if(CameraList.Count <= CurrentCameraIndex)
                    {
                        CurrentCameraIndex = CameraList.Count - 1;
                    }
                    cmbCameraList.SelectedIndex = CurrentCameraIndex;
                    SetCanEdit(false);
                }
            }

        }
    }
}
