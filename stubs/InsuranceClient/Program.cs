// Stand-in for the companion client 保险应用服务平台, written from the workbench's calls: it hosts
// the service of WcfServer, answers from stubs/data.json and lists every call it gets.
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.ServiceModel;
using System.Windows.Forms;
using InsuranceHelper;
using InsuranceHelper.Database;
using InsuranceHelper.WebReference;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace InsuranceClient
{
    /// <summary>
    /// Keeps all state in memory: the user from the data file, which SaveInfo replaces, and the
    /// browser handle. It also keeps the last InsCompInfo that SaveInfo sent, which is null until
    /// then, so GetInfo hands back null before that. Each service method logs its call through
    /// ClientForm.Log, which posts to the window by BeginInvoke. The form's constructor reads
    /// Handle so that the window exists before the host opens.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// InsuranceClient.exe [dataFile]; the data file defaults to stubs/data.json above the program.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            var dataFile = args.Length > 0 ? args[0] : findData(AppDomain.CurrentDomain.BaseDirectory);
            var data = JObject.Parse(File.ReadAllText(dataFile));
            Application.EnableVisualStyles();
            var form = new ClientForm();
            var service = new ClientService(form, data);
            var host = new ServiceHost(service, new Uri(ConfigurationManager.AppSettings["ClientServiceUrl"]));
            host.AddServiceEndpoint(typeof(IInsuranceClientService), new BasicHttpBinding() { MaxReceivedMessageSize = int.MaxValue }, "");
            host.Open();
            form.Log("服务已启动: " + host.BaseAddresses[0] + "  用户: " + service.User.name);
            Application.Run(form);
            host.Close();
        }

        private static string findData(string dir)
        {
            while (!File.Exists(Path.Combine(dir, "stubs", "data.json")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            return Path.Combine(dir, "stubs", "data.json");
        }
    }

    /// <summary>
    /// The client's window: the calls it got, one a line.
    /// </summary>
    class ClientForm : Form
    {
        private readonly ListBox calls = new ListBox() { Dock = DockStyle.Fill, HorizontalScrollbar = true };

        public IntPtr WindowHandle { get; private set; }

        public ClientForm()
        {
            Text = "保险应用服务平台 (stand-in)";
            ClientSize = new Size(640, 360);
            Controls.Add(calls);
            WindowHandle = Handle;
        }

        public void Log(string line)
        {
            line = DateTime.Now.ToString("HH:mm:ss ") + line;
            Console.WriteLine(line);
            BeginInvoke(new Action(() => calls.TopIndex = calls.Items.Add(line)));
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, UseSynchronizationContext = false)]
    class ClientService : IInsuranceClientService
    {
        private readonly ClientForm form;
        private readonly Customize customize;
        private readonly compAndChannelResponse[] companies;
        private IntPtr browserHandle;
        private InsCompInfo compInfo;

        public ManInfo User { get; private set; }

        public ClientService(ClientForm form, JObject data)
        {
            this.form = form;
            User = data["user"].ToObject<ManInfo>();
            customize = data["customize"].ToObject<Customize>();
            companies = data["companies"].ToObject<compAndChannelResponse[]>();
        }

        public IntPtr GetClientHandle()
        {
            form.Log("GetClientHandle");
            return form.WindowHandle;
        }

        public void SaveInsuranceBrowserHandle(IntPtr handle)
        {
            form.Log("SaveInsuranceBrowserHandle " + handle);
            browserHandle = handle;
        }

        public IntPtr GetInsuranceBrowserHandle()
        {
            form.Log("GetInsuranceBrowserHandle");
            return browserHandle;
        }

        public void GetInfo(ref ManInfo manInfo, ref InsCompInfo insCompInfo, ref Customize customize)
        {
            form.Log("GetInfo");
            manInfo = User;
            insCompInfo = compInfo;
            customize = this.customize;
        }

        public compAndChannelResponse[] GetCompAndChannelResponse()
        {
            form.Log("GetCompAndChannelResponse");
            return companies;
        }

        public void SaveInfo(ManInfo manInfo, InsCompInfo insCompInfo)
        {
            form.Log("SaveInfo " + JsonConvert.SerializeObject(manInfo) + " " + JsonConvert.SerializeObject(insCompInfo));
            if (manInfo != null)
            {
                User = manInfo;
            }
            if (insCompInfo != null)
            {
                compInfo = insCompInfo;
            }
        }

        public void StartIE(bool withToolBar)
        {
            // There is no IE here: the request is only listed.
            form.Log("StartIE " + withToolBar + " " + (compInfo == null ? "" : compInfo.CompUrl));
        }
    }
}
