/*
 * Sends either a user id and password, or one of two password-free login types, as a JSON POST to
 * the login service URL from settings. On a zero error code it passes the returned home value to
 * the owning MainWindow and closes. The sign-in button and Return in the password box both disable
 * the button before calling SignInProcess. Every failure path enables the button again and clears
 * the password. The last entered id is restored on load and saved to settings on close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Net;
using System.IO;
using System.Web.Script.Serialization;

namespace AwsDynamoDBQueryApp
{
    /// <summary>
    /// LoginWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// 0 means password login, and LoginMethodChecked sets 1 or 2 for the two radio buttons
        /// that hide the password box. The value stays 0 until a radio button is checked.
        /// </summary>
        private int _loginType;
        private MainWindow _mainWindow;

        public LoginWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// SignInProcess reports a successful login through the _mainWindow set here.
        /// </summary>
        public LoginWindow(MainWindow mainWindow)
        {
            InitializeComponent();
            _mainWindow = mainWindow;
        }

        private void SignInBtn_Click(object sender, RoutedEventArgs e)
        {
          
            // SignInProcess enables the button again on every failure path; on success the window
            // closes instead.
            SignInBtn.IsEnabled = false;
            SignInProcess();
        }

        public void SignInProcess()
        {
            if (_loginType  == 0)
            {
                // The length check applies only to password login. For example, a 5-character id
                // or a 7-character password is rejected locally without contacting the service.
                if (UserID.Text.Length < 6 || UserPassWord.Password.Length < 8)
                {
                    MessageBox.Show("You entered the wrong ID or password.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    SignInBtn.IsEnabled = true;
                    UserPassWord.Password = "";
                    return;
                }
            }
            if (_loginType != 0)
            {
                // Password-free logins always send the fixed text "none" as pw.
                UserPassWord.Password = "none";
            }
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Properties.Settings.Default.LoginServiceUrl);
                request.ContentType = "application/json";
                request.Method = "POST";

                using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                {
                    // lt carries _loginType, and dt and pw carry the id and password fields as
                    // entered.
                    var json = new JavaScriptSerializer().Serialize(new
                    {
                        cmd = 1,
                        req = "token",
                        dt = UserID.Text,
                        pw = UserPassWord.Password,
                        lt = _loginType
                    });
                    streamWriter.Write(json);
                }

                // For HttpWebRequest, GetResponse throws WebException both for connection failures
                // and for non-success HTTP status codes, and the catch below handles these.
                using (var streamReader = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream()))
                {
                    var response = streamReader.ReadToEnd();
                    Console.Write(response);
                    JavaScriptSerializer ser = new JavaScriptSerializer();
                    var token = ser.Deserialize(response,typeof(LoginData)) as LoginData;
                    // Only a zero error field counts as success; any other value is shown as a
                    // login failure.
                    if (token.error == 0 )
                    {
                        Console.WriteLine("login OK");
                        _mainWindow.MainWindowInit(token.home);
                        this.Close();
                    }
                    else
                    {
                        SignInBtn.IsEnabled = true;
                        Console.WriteLine("login Failure");
                        UserPassWord.Password = "";
                        MessageBox.Show(this, "Login Failure", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            catch (WebException ex)
            {
                // Network and HTTP errors show the exception message and reset the form for
                // another attempt.
                SignInBtn.IsEnabled = true;
                UserPassWord.Password = "";
                MessageBox.Show(this, ex.Message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

        }

        private void LoginWindowKeyHandler(object sender, KeyEventArgs e)
        {
        }

        private void UserIDTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Return in the id box only moves focus to the password box; it does not start
            // sign-in.
            if (e.Key == Key.Return)
            {
                UserPassWord.Focus();
            }
        }
        private void UserPassWordPasswordBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SignInBtn.IsEnabled = false;
                SignInProcess();
            }
        }

        private void LoginWindow_Load(object sender, RoutedEventArgs e)
        {
            // Prefills the id that LoginWindow_Closed saved.
            UserID.Text = Properties.Settings.Default.LoginIDSave;
        }

        private void LoginWindow_Closed(object sender, EventArgs e)
        {
            // Saved on every close, whether or not login succeeded, so the next start shows the
            // last entered id.
            Properties.Settings.Default.LoginIDSave = UserID.Text;
            Properties.Settings.Default.Save();
        }

        private void LoginMethodChecked(object sender, RoutedEventArgs e)
        {
            // Dispatches on the control's Name, so a radio button with any other name falls to the
            // default case and leaves the login type unchanged.
            switch((sender as RadioButton).Name)
            {
                default:
                    break;
                case "HumaiLoginRadioButton":
                    passwordLabel.Visibility = Visibility.Visible;
                    UserPassWord.Visibility = Visibility.Visible;
                    _loginType = 0;
                    UserPassWord.Password = "";

                    break;
                case "GoogleLoginRadioButton":
                    passwordLabel.Visibility = Visibility.Hidden;
                    UserPassWord.Visibility = Visibility.Hidden;
                    _loginType = 1;
                    UserPassWord.Password = "none";

                    break;
                case "FaceBookLoginRadioButton":
                    passwordLabel.Visibility = Visibility.Hidden;
                    UserPassWord.Visibility = Visibility.Hidden;
                    _loginType = 2;
                    UserPassWord.Password = "none";

                    break;
            }
        }
    }
}
