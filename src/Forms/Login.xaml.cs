/*
 * Handles sign-in for the app: when the window loads it can log in from a saved username and
 * password, and the login button checks credentials against a server API and then copies server
 * data into the local SQLite database. Saved credentials live in a Settings.config file under the
 * user's Personal folder. ExtractValue, SaveCredentials and RemoveCredentials read and edit that
 * file as plain text, not as parsed XML. After a successful server login, four fetches run in a
 * fixed order: inspection tools, clients, rigs, then active jobs. Each fetch resets and counts the
 * shared Number field, and the caller reports that count straight after it. The jobs fetch ends by
 * hiding this window and opening MainMenu modally, and a matching saved login in MainTrigger does
 * the same.
 */
using Newtonsoft.Json;
using VelteVel.APIResponses;
using VelteVel.Classes;
using System;
using System.Data;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using VelteVel.Enums;
using System.Data.SQLite;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml.Linq;
using MaterialDesignThemes.Wpf;

namespace VelteVel.Forms
{
    public partial class Login : Window
    {
        /// <summary>
        /// File name combined with the settings folder in the constructor; the static
        /// SettingsFilePath at the end of the class builds the same path again.
        /// </summary>
        private const string SettingsFileName = "Settings.config";
        /// <summary>
        /// Holds the raw Success string from the ValidateUser response; LoginApi continues with the
        /// data sync only when it equals "true".
        /// </summary>
        public string Validate;
        /// <summary>
        /// Set in LoginApi from the UserRoles array; the role written to the Login table comes from
        /// a separate local variable holding the first role.
        /// </summary>
        public string userRole;


        /// <summary>
        /// Folder and file paths for the saved credentials, computed once in the constructor from
        /// the user's Personal folder.
        /// </summary>
        private string settingsFolderPath;
        private string settingsFilePath;

        /// <summary>
        /// Declared but never created or started in this class; progress is shown through
        /// ShowLoading and UpdateLoadingStep.
        /// </summary>
        private DispatcherTimer loadingTimer;

        /// <summary>
        /// Reads the persisted remember-me flag, so the value survives restarts. It is written only
        /// in btnLogin_Click and ClearCredentials.
        /// </summary>
        public bool IsRemembered
        {
            get { return VelteVel.Properties.Settings.Default.RemembermeChk; }
        }

        /// <summary>
        /// Server user id from the last ValidateUser response; the clients, rigs and jobs URLs use
        /// it as the userId query value.
        /// </summary>
        public String ID = null;
        /// <summary>
        /// Shared running count. Each fetch method sets it to 0 and adds one per inserted row, and
        /// LoginApi reads it in the message after each await. A message shown after the next fetch
        /// starts would report the wrong count.
        /// </summary>
        public int Number = 0;
        /// <summary>
        /// While this stays 0, a successful jobs fetch hides the login window and opens MainMenu.
        /// </summary>
        public int checker = 0;

        /// <summary>
        /// Inspector id from the ValidateUser response, converted to int in LoginApi and copied to
        /// LoginModel.InspectorId.
        /// </summary>
        public int inspectorId = 0;



        /// <summary>
        /// Computes the credentials path and defers the credential load and auto-login to the
        /// Loaded event. The constructor cannot await, and that work is asynchronous.
        /// </summary>
        public Login()
        {
            InitializeComponent();
            


            // Environment.SpecialFolder.Personal maps to the user's Documents folder on Windows.
            // The credentials file sits in a subfolder there, so it is per user.
            settingsFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ValroNix");
            settingsFilePath = Path.Combine(settingsFolderPath, SettingsFileName);
            // The handler is attached after the paths are set, because
            // InitializeCredentialsTextBox reads settingsFilePath.
            Loaded += Login_Loaded;
        }

        /// <summary>
        /// An async void event handler. Exceptions are caught inside InitializeCredentialsTextBox,
        /// so none escape to the dispatcher from here.
        /// </summary>
        private async void Login_Loaded(object sender, RoutedEventArgs e)
        {
            await InitializeCredentialsTextBox();
        }



        /// <summary>
        /// Fills the user and password boxes from the saved file. A missing file clears both boxes,
        /// and a missing key yields an empty string from ExtractValue.
        /// </summary>
        public void LoadCredentials()
        {
            if (File.Exists(settingsFilePath))
            {
                string content = File.ReadAllText(settingsFilePath);
                this.txtUser.Text = ExtractValue(content, "Username");
                this.txtPass.Password = ExtractValue(content, "Password");
            }
            else
            {
                this.txtUser.Text = "";
                this.txtPass.Password = "";
            }
        }


        /// <summary>
        /// Deletes the saved username and password entries from the file, then turns off and saves
        /// the remember-me flag. The flag is reset even when the file does not exist.
        /// </summary>
        public void ClearCredentials()
        {
            if (File.Exists(settingsFilePath))
            {
                string content = File.ReadAllText(settingsFilePath);
                string username = ExtractValue(content, "Username");
                string password = ExtractValue(content, "Password");
                RemoveCredentials(username, password);
            }
            VelteVel.Properties.Settings.Default.RemembermeChk = false;
            VelteVel.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Fills the text boxes only when remember-me is set, but always runs MainTrigger.
        /// Auto-login therefore depends on the settings file existing, not on the flag. Any
        /// exception here ends in a message box.
        /// </summary>
        private async Task InitializeCredentialsTextBox()
        {
            try
            {
                if (IsRemembered)
                {
                    LoadCredentials();
                }
                await MainTrigger();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading credentials: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Finds the value of the first `&lt;add key="Key" ... value="..."&gt;` entry by string
        /// search. Example: for `&lt;add key="Username" value="bob"/&gt;`, the key match is found,
        /// startIndex moves just past `value="`, endIndex is the next quote, and "bob" is returned.
        /// A value that itself contains a quote is cut at that quote.
        /// </summary>
        private string ExtractValue(string content, string key)
        {
            // Searches from the start of the content, so with duplicate keys only the first entry
            // is ever read.
            int startIndex = content.IndexOf("<add key=\"" + key + "\"");
            if (startIndex == -1)
            {
                return "";
            }

            // The search for value= starts at the matched key, so it picks the value attribute of
            // that entry or of a later one.
            startIndex = content.IndexOf("value=\"", startIndex) + "value=\"".Length;
            if (startIndex == -1)
            {
                return "";
            }

            // The value ends at the first double quote after its start; no escaping of quotes is
            // recognised.
            int endIndex = content.IndexOf("\"", startIndex);
            if (endIndex == -1)
            {
                return "";
            }

            string value = content.Substring(startIndex, endIndex - startIndex);
            return value;
        }

        /// <summary>
        /// Appends a Username and a Password entry inside the appSettings section, unless
        /// ContainsCredentials already finds that exact pair. The section text is taken out,
        /// extended and inserted back at the same index, so content after the closing tag is kept.
        /// A missing or empty file has no appSettings tags, so the Substring call throws and the
        /// catch shows an error box.
        /// </summary>
        private void SaveCredentials(string username, string password)
        {
            try
            {
                string currentContent = File.Exists(settingsFilePath) ? File.ReadAllText(settingsFilePath) : "";
                if (!ContainsCredentials(currentContent, username, password))
                {
                    // Adding the tag length moves the index to just after `<appSettings>`. The new
                    // entries therefore go between the tags, just before `</appSettings>`.
                    int appSettingsStartIndex = currentContent.IndexOf("<appSettings>") + "<appSettings>".Length;
                    int appSettingsEndIndex = currentContent.IndexOf("</appSettings>");
                    string appSettingsSection = currentContent.Substring(appSettingsStartIndex, appSettingsEndIndex - appSettingsStartIndex);
                    string addition = $"<add key=\"Username\" value=\"{username}\"/>\n<add key=\"Password\" value=\"{password}\"/>";
                    appSettingsSection += addition;
                    // Removes the old section text and inserts the extended text at the same start
                    // index. The rest of the file is unchanged.
                    currentContent = currentContent.Remove(appSettingsStartIndex, appSettingsEndIndex - appSettingsStartIndex);
                    currentContent = currentContent.Insert(appSettingsStartIndex, appSettingsSection);
                    File.WriteAllText(settingsFilePath, currentContent);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error saving credentials: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// True only when both exact Username and Password entries appear somewhere in the content,
        /// not necessarily next to each other. Either one alone is not a match.
        /// </summary>
        private bool ContainsCredentials(string content, string username, string password)
        {
            return content.Contains($"<add key=\"Username\" value=\"{username}\"") && content.Contains($"<add key=\"Password\" value=\"{password}\"");
        }

        /// <summary>
        /// Reads the file, strips the given pair with RemoveCredentialsFromContent and writes it
        /// back. It does nothing when the file is absent, and shows an error box on any I/O
        /// failure.
        /// </summary>
        public void RemoveCredentials(string username, string password)
        {
            try
            {
                if (File.Exists(settingsFilePath))
                {
                    string currentContent = File.ReadAllText(settingsFilePath);
                    currentContent = RemoveCredentialsFromContent(currentContent, username, password);
                    File.WriteAllText(settingsFilePath, currentContent);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error removing credentials: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Removes every occurrence of the two exact self-closing entries in the form
        /// SaveCredentials writes them. The newline SaveCredentials put between them stays in the
        /// text. Example: username "bob" removes each `&lt;add key="Username" value="bob"/&gt;`.
        /// </summary>
        public string RemoveCredentialsFromContent(string content, string username, string password)
        {
            string usernameKey = $"<add key=\"Username\" value=\"{username}\"/>";
            string passwordKey = $"<add key=\"Password\" value=\"{password}\"/>";

            content = content.Replace(usernameKey, "");
            content = content.Replace(passwordKey, "");

            return content;
        }

        /// <summary>
        /// A thin async wrapper that only awaits LoginApi.
        /// </summary>
        private async Task ExecuteAPI()
        {
            await LoginApi();
        }

        /// <summary>
        /// Downloads the user's clients and inserts one Clients row per client through DataAccess,
        /// counting them in Number. A null body or null list shows a parse error, and a non-success
        /// status shows the code and reason.
        /// </summary>
        private async Task ClientsApi()
        {
            Number = 0;
            string apiUrl = $"{VelteVel.Properties.Settings.Default.IP}/api/clients/getClients?userId={ID}";
            using (var httpClient = new HttpClient())
            {
                var response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    var ClientData = JsonConvert.DeserializeObject<ClientResponse.ClientData>(responseContent);

                    if (ClientData != null && ClientData.Clients != null)
                    {
                        foreach (var client in ClientData.Clients)
                        {
                            // Number is raised before the insert, so an insert that throws has
                            // already been counted.
                            Number++;
                            var query = "Insert into Clients (ClientID,ClientName,ClientAddress,Location) Values (@ClientID,@ClientName,@ClientAddress,@Location)";
                            List<SQLiteParameter> paramlist = new List<SQLiteParameter>();
                            // Each value goes through Convert.ToString, so a null property becomes
                            // an empty string rather than a null column value.
                            paramlist.Add(new SQLiteParameter("@ClientID", Convert.ToString(client.ClientID)));
                            paramlist.Add(new SQLiteParameter("@ClientName", Convert.ToString(client.ClientName)));
                            paramlist.Add(new SQLiteParameter("@ClientAddress", Convert.ToString(client.ClientAddress)));
                            paramlist.Add(new SQLiteParameter("@Location", Convert.ToString(client.Location)));
                            DataAccess.ExecuteSQLParameterized(query, paramlist);
                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response or unexpected JSON structure.",
                            "Error", (int)AlertEnum.danger);
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode.ToString() + " - " + response.ReasonPhrase,
                        "Error", (int)AlertEnum.danger);
                }

            }
        }


        /// <summary>
        /// Same pattern as ClientsApi for rigs. Ids are passed as objects, and RigType is passed as
        /// its ToString text, so the column receives text, not a number.
        /// </summary>
        private async Task RigsApi()
        {
            Number = 0;
            string apiUrl = $"{VelteVel.Properties.Settings.Default.IP}/api/rigs/getRigs?userId={ID}";
            using (var httpClient = new HttpClient())
            {
                var response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    var RigData = JsonConvert.DeserializeObject<RigResponse.RigData>(responseContent);

                    if (RigData != null && RigData.Rigs != null)
                    {
                        foreach (var Rig in RigData.Rigs)
                        {
                            Number++;
                            var query = "Insert into Rigs (RigID,ClientID,ClientName,RigName,RigLocation,RigType,RigTypeName) Values (@RigID,@ClientID,@ClientName,@RigName,@RigLocation,@RigType,@RigTypeName)";
                            List<SQLiteParameter> paramlist = new List<SQLiteParameter>();
                            paramlist.Add(new SQLiteParameter("@RigID", (object)Rig.RigID));
                            paramlist.Add(new SQLiteParameter("@ClientID", (object)Rig.ClientID));
                            paramlist.Add(new SQLiteParameter("@ClientName", Convert.ToString(Rig.ClientName)));
                            paramlist.Add(new SQLiteParameter("@RigName", Convert.ToString(Rig.RigName)));
                            paramlist.Add(new SQLiteParameter("@RigLocation", Convert.ToString(Rig.RigLocation)));
                            paramlist.Add(new SQLiteParameter("@RigType", Rig.RigType.ToString()));
                            paramlist.Add(new SQLiteParameter("@RigTypeName", Convert.ToString(Rig.RigTypeName)));
                            DataAccess.ExecuteSQLParameterized(query, paramlist);
                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response or unexpected JSON structure.",
                            "Error", (int)AlertEnum.danger);
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode.ToString() + " - " + response.ReasonPhrase,
                        "Error", (int)AlertEnum.danger);
                }

            }
        }

        /// <summary>
        /// Downloads active jobs, inserts them into JobInfo and reports the count. When checker is
        /// 0, it then hides this window and opens MainMenu. ShowDialog blocks until the menu
        /// closes, so the LoginApi and btnLogin_Click calls above it finish only after that.
        /// </summary>
        private async Task JobsApi()
        {
            Number = 0;
            string apiUrl = $"{VelteVel.Properties.Settings.Default.IP}/api/jobs/getActiveJobs?userId={ID}";
            using (var httpClient = new HttpClient())
            {
                var response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    var JobData = JsonConvert.DeserializeObject<JobsResponse.JobsData>(responseContent);

                    if (JobData != null && JobData.Jobs != null)
                    {
                        foreach (var Job in JobData.Jobs)
                        {
                            Number++;
                            var query = "Insert into JobInfo (JobNo,JobNumber,JobDescription,JobStatus,RigID,Rig,InspectionDate,NextInspection,CurrentStage,CreatedOn,ModifiedOn,CreatedBy,ModifiedBy,Client) Values (@JobNo,@JobNumber,@JobDescription,@JobStatus,@RigID,@Rig,@InspectionDate,@NextInspection,@CurrentStage,@CreatedOn,@ModifiedOn,@CreatedBy,@ModifiedBy,@Client)";
                            List<SQLiteParameter> paramlist = new List<SQLiteParameter>();
                            // Numeric fields (JobNo, JobStatus, RigID, CurrentStage) are boxed as
                            // they are. Dates and names go through Convert.ToString.
                            paramlist.Add(new SQLiteParameter("@JobNo", (object)Job.JobNo));
                            paramlist.Add(new SQLiteParameter("@JobNumber", Convert.ToString(Job.JobNumber)));
                            paramlist.Add(new SQLiteParameter("@JobDescription", Convert.ToString(Job.JobDescription)));
                            paramlist.Add(new SQLiteParameter("@JobStatus", (object)Job.JobStatus));
                            paramlist.Add(new SQLiteParameter("@RigID", (object)Job.RigID));
                            paramlist.Add(new SQLiteParameter("@Rig", Convert.ToString(Job.Rig)));
                            paramlist.Add(new SQLiteParameter("@InspectionDate", Convert.ToString(Job.InspectionDate)));
                            paramlist.Add(new SQLiteParameter("@NextInspection", Convert.ToString(Job.NextInspection)));
                            paramlist.Add(new SQLiteParameter("@CurrentStage", (object)Job.CurrentStage));
                            paramlist.Add(new SQLiteParameter("@CreatedOn", Convert.ToString(Job.CreatedOn)));
                            paramlist.Add(new SQLiteParameter("@ModifiedOn", Convert.ToString(Job.ModifiedOn)));
                            paramlist.Add(new SQLiteParameter("@CreatedBy", Convert.ToString(Job.CreatedBy)));
                            paramlist.Add(new SQLiteParameter("@ModifiedBy", Convert.ToString(Job.ModifiedBy)));
                            paramlist.Add(new SQLiteParameter("@Client", Convert.ToString(Job.Client)));
                            DataAccess.ExecuteSQLParameterized(query, paramlist);
                        }

                        // The message is shown only after a successful parse, so the jobs count
                        // appears only when the list was present.
                        MyMessage.Show("Job Info", Number.ToString() + " Jobs Fetched Successfully", "Done", (int)AlertEnum.success);

                        if (checker == 0)
                        {
                            MainMenu AdminPanel = new MainMenu();
                            Hide();
                            AdminPanel.ShowDialog();
                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response or unexpected JSON structure.",
                            "Error", (int)AlertEnum.danger);
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode.ToString() + " - " + response.ReasonPhrase,
                        "Error", (int)AlertEnum.danger);
                }

            }
        }


        /// <summary>
        /// Posts the typed credentials as JSON to ValidateUser. On Success "true", it saves the
        /// pair to the settings file, stores the login in the local Login table, then runs the
        /// tools, clients, rigs and jobs fetches in that order, advancing the progress display
        /// between them. A rejected login or an HTTP error hides the loading grid and shows an
        /// error.
        /// </summary>
        public async Task LoginApi()
        {
            // Returns without a request only when both boxes are empty.
            if (string.IsNullOrEmpty(txtUser.Text) && string.IsNullOrEmpty(txtPass.Password))
            {
                return;
            }

            string apiUrl = $"{VelteVel.Properties.Settings.Default.IP}/api/authentication/ValidateUser";

            var payload = new
            {
                username = txtUser.Text,
                password = txtPass.Password
            };

            string jsonPayload = JsonConvert.SerializeObject(payload);

            var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

            using (var httpClient = new HttpClient())
            {
                var response = await httpClient.PostAsync(apiUrl, content);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    // The anonymous template makes every field a string. inspectorId is converted
                    // afterwards, and Success is compared as text.
                    var responseData = JsonConvert.DeserializeAnonymousType(responseContent,
                        new
                        {
                            Success = "",
                            id = "",
                            username = "",
                            email = "",
                            inspectorId = "",
                            isInspector = "",
                            UserRoles = new[] { new { Role = "" } }
                        });

                    Validate = responseData.Success;
                    ID = responseData.id;
                    LoginModel.ID = ID;
                    // Convert.ToInt32 returns 0 for a null string and throws FormatException for
                    // non-numeric text.
                    inspectorId = Convert.ToInt32(responseData.inspectorId);
                    this.userRole = responseData.UserRoles.Where(x => x.Role == "Inspetor").ToString();
                    LoginModel.InspectorId = inspectorId;

                    if (Validate != null && Validate == "true")
                    {
                        // Called on every successful login, whatever the remember-me setting. The
                        // credentials file therefore holds the latest pair for MainTrigger's next
                        // start.
                        SaveCredentials(txtUser.Text, txtPass.Password);

                        // Takes the first role in the array. An empty UserRoles array makes this
                        // index throw.
                        string userRole = responseData.UserRoles[0].Role;
                        var query = "INSERT INTO Login (UserName, Password, Id, Email, InspectorId, Role) VALUES (@UserName, @Password, @Id, @Email, @InspectorId, @Role)";
                        List<SQLiteParameter> paramlist = new List<SQLiteParameter>();
                        paramlist.Add(new SQLiteParameter("@UserName", responseData.username));
                        // The password stored locally is the typed one, because MainTrigger later
                        // matches on UserName and Password in this table.
                        paramlist.Add(new SQLiteParameter("@Password", txtPass.Password));
                        paramlist.Add(new SQLiteParameter("@Id", responseData.id));
                        paramlist.Add(new SQLiteParameter("@Email", responseData.email));
                        paramlist.Add(new SQLiteParameter("@InspectorId", responseData.inspectorId));
                        paramlist.Add(new SQLiteParameter("@Role", userRole));
                        DataAccess.ExecuteSQLParameterized(query, paramlist);
                        MyMessage.Show("Successfull", "Login Data Fetched Successfully", "Done", (int)AlertEnum.success);

                        // Each call adds one step to the progress display. With 5 steps, each call
                        // adds 20 percentage points: 1 gives 20% and 2 gives 40%.
                        UpdateLoadingStep();
                        await GetAllPipeInspectionToolsDetails();
                        UpdateLoadingStep();
                        // Number still holds the tools count here, because the next fetch resets
                        // it only when it starts.
                        MyMessage.Show("Inspections Tools Info", Number.ToString() + " Inspections Tools Fetched Successfully", "Done", (int)AlertEnum.success);

                        await ClientsApi();
                        UpdateLoadingStep();
                        MyMessage.Show("Clients Info", Number.ToString() + " Clients Fetched Successfully", "Done", (int)AlertEnum.success);

                        await RigsApi();
                        UpdateLoadingStep();
                        MyMessage.Show("Rigs Info", Number.ToString() + " Rigs Fetched Successfully", "Done", (int)AlertEnum.success);

                        await JobsApi();
                     

                    }
                    else
                    {
                        loadingGrid.Visibility = Visibility.Hidden; // Hide loading grid after completion
                        MyMessage.Show("Authentication Failed", "Incorrect Username or Password", "Error", (int)AlertEnum.danger);
                    }
                }
                else
                {
                    loadingGrid.Visibility = Visibility.Hidden; // Hide loading grid after completion
                    MyMessage.Show("Error", response.StatusCode.ToString() + " - " + response.ReasonPhrase,
                        "Error", (int)AlertEnum.danger);
                }

            }
        }

        /// <summary>
        /// Progress state for the loading grid. ShowLoading sets totalSteps and clears
        /// completedSteps, and UpdateLoadingStep advances it.
        /// </summary>
        private int counter = 0;
        private int totalSteps = 0;
        private int completedSteps = 0;

        /// <summary>
        /// Must run before UpdateLoadingStep, which divides by totalSteps. It resets the text to 0%
        /// and shows the grid.
        /// </summary>
        public void ShowLoading(int steps)
        {
            totalSteps = steps;
            completedSteps = 0;
            CounterText.Text = "0%";
            loadingGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Computes the percentage in double arithmetic and truncates it to int. Example: 2 of 5
        /// steps gives 0.4 × 100 = 40, shown as "40%"; 1 of 3 gives 33.33, shown as "33%".
        /// </summary>
        public void UpdateLoadingStep()
        {
            completedSteps++;
            int progress = (int)(((double)completedSteps / totalSteps) * 100);
            CounterText.Text = progress.ToString() + "%";
        }

        /// <summary>
        /// Only hides the grid; the step counters stay until the next ShowLoading.
        /// </summary>
        public void HideLoading()
        {
            loadingGrid.Visibility = Visibility.Hidden;
        }


        /// <summary>
        /// With an internet connection, it empties DrillPipeInspectionTools and refills it from the
        /// server, marking each row SyncStatus "SYNCED". Without a connection, it changes nothing
        /// and Number stays 0, so the caller reports 0 tools.
        /// </summary>
        private async Task GetAllPipeInspectionToolsDetails()
        {
            Number = 0;
            string userName = LoginModel.ID;
            if (InternetChecker.CheckForInternetConnection())
            {
                // The table is cleared before the request, so a failed request or bad response
                // leaves it empty.
                ClearDataBase.DeleteTable("DrillPipeInspectionTools");

                string apiUrl = $"{VelteVel.Properties.Settings.Default.IP}/api/PipeInspectionTools/GetPipeInspectionToolsForMobile";
                using (var httpClient = new HttpClient())
                {
                    var response = await httpClient.GetAsync(apiUrl);
                    if (response.IsSuccessStatusCode)
                    {
                        var responseContent = await response.Content.ReadAsStringAsync();

                        var InspectionData = JsonConvert.DeserializeObject<PipeInspectionToolsResponse.Root>(responseContent);

                        if (InspectionData != null && InspectionData.PipeInspectionToolList != null)
                        {
                            // Opens its own connection for the loop; each insert itself runs
                            // through DataAccess.ExecuteSQLParameterized.
                            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                            {
                                await connection.OpenAsync();

                                foreach (var inspectionDetails in InspectionData.PipeInspectionToolList)
                                {
                                    List<SQLiteParameter> paramlist = new List<SQLiteParameter>();

                                    Number++;
                                    string insertQuery = "INSERT INTO DrillPipeInspectionTools " +
                                         "(InspectionToolId,Name, SerialNumber,Model, CreatedBy, ModifiedBy, CreatedOn, ModifiedOn, SyncId,SyncStatus) " +
                                         "VALUES (@InspectionToolId,@Name, @SerialNumber, @Model,@CreatedBy, @ModifiedBy, @CreatedOn, @ModifiedOn, @SyncId,@SyncStatus)";


                                    paramlist.Add(new SQLiteParameter("@InspectionToolId", inspectionDetails.InspectionToolId));
                                    paramlist.Add(new SQLiteParameter("@Name", inspectionDetails.Name));
                                    paramlist.Add(new SQLiteParameter("@SerialNumber", inspectionDetails.SerialNumber));
                                    paramlist.Add(new SQLiteParameter("@Model", inspectionDetails.Model));
                                    paramlist.Add(new SQLiteParameter("@CreatedBy", inspectionDetails.CreatedBy));
                                    paramlist.Add(new SQLiteParameter("@ModifiedBy", inspectionDetails.ModifiedBy));
                                    paramlist.Add(new SQLiteParameter("@CreatedOn", inspectionDetails.CreatedOn));
                                    paramlist.Add(new SQLiteParameter("@ModifiedOn", inspectionDetails.ModifiedOn));
                                    paramlist.Add(new SQLiteParameter("@SyncId", inspectionDetails.SyncId));
                                    paramlist.Add(new SQLiteParameter("@SyncStatus", "SYNCED"));


                                    DataAccess.ExecuteSQLParameterized(insertQuery, paramlist);
                                }
                            }
                        }
                        else
                        {
                            MyMessage.Show("Error", "Failed to deserialize JSON response or unexpected JSON structure.",
                                "Error", (int)AlertEnum.danger);
                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", response.StatusCode.ToString() + " - " + response.ReasonPhrase,
                            "Error", (int)AlertEnum.danger);
                    }

                }
            }
        }

        /// <summary>
        /// Auto-login from the saved file. It matches the stored username and password against the
        /// local Login table, and on a match it sets LoginModel.ID and opens MainMenu modally. Both
        /// branches run the same query. Only the offline branch reports a failed match. An absent
        /// file does nothing, and exceptions end in a message box.
        /// </summary>
        public async Task MainTrigger()
        {
            try
            {
                if (File.Exists(settingsFilePath))
                {
                    string content = File.ReadAllText(settingsFilePath);
                    string username = ExtractValue(content, "Username");
                    string password = ExtractValue(content, "Password");
                    // The saved username is published to LoginModel before any match, so it is set
                    // even when the lookup fails.
                    LoginModel.Username = username;
                    if (InternetChecker.CheckForInternetConnection())
                    {
                        // Single quotes are doubled to form valid SQL string literals, because the
                        // values are built into the query text.
                        string query = "Select * from Login where UserName='" + username.Replace("'", "''") + "' and Password = '" + password.Replace("'", "''") + "'";

                        // The row is read only when DataChecker returns 1, and it also checks that
                        // the table has a row before reading the Id column.
                        if (DataAccess.DataChecker(query) == 1)
                        {
                            var dt = DataAccess.GetDataTable(query);
                            if (dt.Rows.Count > 0)
                            {
                                DataRow reader = dt.Rows[0];

                                LoginModel.ID = reader["Id"].ToString();


                                MainMenu AdminPanel = new MainMenu();
                                this.Hide();
                                AdminPanel.ShowDialog();
                            }
                        }
                    }
                    else
                    {
                        string query = "Select * from Login where UserName='" + username.Replace("'", "''") + "' and Password = '" + password.Replace("'", "''") + "'";

                        if (DataAccess.DataChecker(query) == 1)
                        {
                            var dt = DataAccess.GetDataTable(query);
                            if (dt.Rows.Count > 0)
                            {
                                DataRow reader = dt.Rows[0];

                                LoginModel.ID = reader["Id"].ToString();

                                MainMenu AdminPanel = new MainMenu();
                                this.Hide();
                                AdminPanel.ShowDialog();
                            }
                        }
                        else
                        {
                            MyMessage.Show("Authentication Failed", "Invalid Username or Password", "Error", (int)AlertEnum.danger);
                        }
                    }
                    // Runs after a match, when MainMenu has closed, and also without a match. It
                    // ticks the checkbox only when the flag is set.
                    if (IsRemembered)
                    {
                        this.rememberMeChk.IsChecked = IsRemembered;
                    }
                    VelteVel.Properties.Settings.Default.Save();
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception", ex.Message, "Error", (int)AlertEnum.danger);
                return;
            }
        }
        /// <summary>
        /// DragMove throws unless the left button is down, so the check comes first.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();
        }

        /// <summary>
        /// Shutdown ends the whole application, not just this window, so MainMenu is never reached.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Validates the input and checks for an internet connection, then takes the server address
        /// from the txtIP box of a newly created IPSettings window that is never shown. It clears
        /// local data, stores the remember-me choice and deletes the previously saved credentials,
        /// then runs LoginApi. The loading grid is hidden only after LoginApi returns, which
        /// includes the time MainMenu is open.
        /// </summary>
        private async void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            IPSettings AdminLogin = new IPSettings();
            // Checks both the empty and the whitespace-only case for each box; whitespace-only
            // input is refused before any request.
            if (!string.IsNullOrEmpty(txtUser.Text) && !string.IsNullOrWhiteSpace(txtUser.Text) && !string.IsNullOrEmpty(txtPass.Password) && !string.IsNullOrWhiteSpace(txtPass.Password))
            {
                if (InternetChecker.CheckForInternetConnection())
                {
                    // The IP is written to settings before its emptiness is checked, so an empty
                    // value is stored too.
                    VelteVel.Properties.Settings.Default.IP = AdminLogin.txtIP.Text;

                    if (!string.IsNullOrEmpty(AdminLogin.txtIP.Text))
                    {



                        LoginModel.Username = txtUser.Text;
                        LoginModel.Password = txtPass.Password;

                        // Runs before any insert of this login, and before the remember-me choice
                        // is saved.
                        ClearDataBase.DeleteAllNew();

                        // Calculate the total steps for the loading grid
                        int steps = 5;





                        // Show the loading grid
                        ShowLoading(steps);

                        // When checked, the true flag is persisted by the Save that follows; when
                        // unchecked, false is saved at once and then saved again.
                        if (rememberMeChk.IsChecked.GetValueOrDefault())
                        {
                            VelteVel.Properties.Settings.Default.RemembermeChk = rememberMeChk.IsChecked.Value;

                        }
                        else
                        {
                            VelteVel.Properties.Settings.Default.RemembermeChk = false;
                            VelteVel.Properties.Settings.Default.Save();
                        }

                        VelteVel.Properties.Settings.Default.Save();


                        // Removes the old saved pair before LoginApi. A successful login writes
                        // the new pair back through SaveCredentials, so the file keeps only the
                        // latest credentials.
                        if (File.Exists(settingsFilePath))
                        {
                            string content = File.ReadAllText(settingsFilePath);
                            // Extract username and password from the file content
                            string username = ExtractValue(content, "Username");
                            string password = ExtractValue(content, "Password");
                            RemoveCredentials(username, password);
                        }
                        await LoginApi();
                        // Hide the loading grid after completion
                        HideLoading();
                    }
                    else
                    {
                        MyMessage.Show("IP Missing", "Enter IP Settings First", "Error", (int)AlertEnum.danger);
                    }

                }
                else
                {
                    MyMessage.Show("Warning", "No Internet Connection, Please Connect to Internet", "OK", (int)AlertEnum.danger);
                }
            }
            else
            {
                // Both boxes are cleared and focus returns to the username box, so the user starts
                // again from a clean form.
                txtUser.Clear();
                txtPass.Clear();
                txtUser.Focus();
                MyMessage.Show("Error", "Enter Username & Password Please -", "Error", (int)AlertEnum.danger);
            }

        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Opens IPSettings modally. This is a different instance from the one btnLogin_Click
        /// creates and reads.
        /// </summary>
        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            IPSettings AdminLogin = new IPSettings();
            AdminLogin.ShowDialog();
        }

        /// <summary>
        /// Resolves to the same path that the constructor builds for settingsFilePath.
        /// </summary>
        private static readonly string SettingsFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ValroNix", "Settings.config");
    }
}
