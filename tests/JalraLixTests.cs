using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using JalraLix.Base;
using JalraLix.Model;
using Solvimex.Display.ConfigurationNotify.Model;
using Solvimex.Utility.Configuration;
using Xunit;

namespace Solvimex.Tests
{
    /// <summary>
    /// The main program's own jobs that run without WPF: the second instance's messages to the first (IPC), the
    /// store of committed pages (DspConfModel), the page list (ItemManagerModel) and the /notify lookup.
    /// </summary>
    public class JalraLixTests : IClassFixture<ColorProfileFixture>
    {
        static string TempPath(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "jalralix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        [Fact]
        public void SecondInstance_LaunchAndDuplicate_ReachTheFirstInstancesHandler()
        {
            string port = "JalraLixTests." + Guid.NewGuid().ToString("N");
            List<RemoteDataInfo.RemoteDataInfoEventArg> received = new List<RemoteDataInfo.RemoteDataInfoEventArg>();
            new RemoteDataServer(port).AddHandler(received.Add);

            // App.OnStartup of a second instance started with "/launch Solvimex.Display.Configuration".
            RemoteDataClient client = new RemoteDataClient(port);
            client.SendMessage((int)RemoteDataClient.EventsId.Launch, "Solvimex.Display.Configuration");
            client.SendMessage((int)RemoteDataClient.EventsId.Duplicate, string.Empty);

            // MainWindow.OnTrance reads the number as RemoteEventMode.
            Assert.Equal(2, received.Count);
            Assert.Equal(RemoteEventMode.ActiveMenu, (RemoteEventMode)received[0].Mode);
            Assert.Equal("Solvimex.Display.Configuration", received[0].Message);
            Assert.Equal(RemoteEventMode.ActiveWindow, (RemoteEventMode)received[1].Mode);
        }

        static ConfigData PageData(string value)
        {
            ConfigData data = new ConfigData();
            DataSet set = new DataSet("Settings");
            DataTable table = ConfigData.MakePluginTable("Display");
            table.Rows.Add("Mode", value);
            set.Tables.Add(table);
            data.Plugins["Settings"] = set;
            return data;
        }

        [Fact]
        public void DspConf_CommittedPage_IsStoredAndReadBack()
        {
            string path = TempPath(DspConfModel.FileName);
            DspConfModel model = new DspConfModel(path);
            model.UpdateSetting("Solvimex.Display.Configuration", PageData("clone"), ApplyStage.NonVolatile);
            model.CommitSettings();

            DspConfModel.DspConf stored = DspConfModel.DspConf.LoadFromXMLFile(path);
            Assert.Equal(ApplyStage.NonVolatile, stored.Stages["Solvimex.Display.Configuration"]);
            DataTable table = stored.Settings.Configs["Solvimex.Display.Configuration"].Plugins["Settings"].Tables["Display"];
            Assert.Equal("clone", table.Rows[0]["Value"]);
        }

        [Fact]
        public void DspConf_LaterCommit_KeepsOtherPages_AndAPageWithoutDataDropsItsOld()
        {
            string path = TempPath(DspConfModel.FileName);
            DspConfModel first = new DspConfModel(path);
            first.UpdateSetting("Solvimex.Display.Configuration", PageData("clone"), ApplyStage.NonVolatile);
            first.UpdateSetting("Solvimex.Display.TextScale", PageData("150"), ApplyStage.Stage1);
            first.CommitSettings();

            // The next run of the program.
            DspConfModel next = new DspConfModel(path);
            next.UpdateSetting("Solvimex.Display.TextScale", null, ApplyStage.Volatile);
            next.CommitSettings();

            DspConfModel.DspConf stored = DspConfModel.DspConf.LoadFromXMLFile(path);
            Assert.True(stored.Settings.Configs.ContainsKey("Solvimex.Display.Configuration"));
            Assert.False(stored.Settings.Configs.ContainsKey("Solvimex.Display.TextScale"));
            Assert.Equal(ApplyStage.Volatile, stored.Stages["Solvimex.Display.TextScale"]);
        }

        [Fact]
        public void PageList_BesideTheProgram_CreatesThePagesThatLoadHere()
        {
            // Each page is created once a process: here on the machine the page tests set up (the stand-in's monitors
            // with its GPU driver on, the Color page's system profile). Mono loads the pages beside the tests.
            File.AppendAllText(TestEnvironment.Displays(), "gpu amd" + Environment.NewLine);
            ItemManagerModel items = new ItemManagerModel(ItemManagerModel.DefaultItemListPath);
            Assert.Equal(new[] { "Configuration", "Color", "TextScale" }, items[0].Select(item => item.Name));
            // The ResolutionPlus wrapper (004) is not beside the tests: left out.
            Assert.Equal(new[] { "SplitScreen", "SplitScreenInstall" }, items[1].Select(item => item.Name));
            // What the host's list shows: Configuration only where the BIOS answers (absent here) or ForceShow is set;
            // TextScale sets its flag in InitializeComponent, with its WPF view.
            Assert.Equal(new[] { false, true }, items[0].Take(2).Select(item => item.IsSupprotedBySystem));
            Assert.All(items[1], item => Assert.True(item.IsSupprotedBySystem));
        }

        [Fact]
        public void PageList_DepthsComments_AndPagesThatDoNotLoadAreLeftOut()
        {
            string path = TempPath(ItemManagerModel.ItemListFileName);
            File.WriteAllLines(path, new[] {
                "# comment",
                "1 Solvimex.Display.TextScale.ViewModel.TextScaleItemViewModelInstance, Solvimex.Display.TextScale",
                "0 No.Such.PageInstance, NoSuchAssembly",
                "notify Solvimex.Display.ConfigurationNotify.Model.ConfigurationNotifyModel, Solvimex.Display.ConfigurationNotify" });
            ItemManagerModel items = new ItemManagerModel(path);
            Assert.Equal(2, items.ItemDepth);
            Assert.Empty(items[0]);
            Assert.Equal("TextScale", items[1].Single().Name);
        }

        [Fact]
        public void Notify_ModelFoundByNameOrNameSpaceAndName_UnknownNameGivesNone()
        {
            // App.ShowNotificaton for "/notify Configuration"; the toast it then shows is ConfigurationNotifyTests'.
            NotifactionItemManagerModel models = new NotifactionItemManagerModel();
            Assert.IsType<ConfigurationNotifyModel>(models.GetModel("Configuration"));
            Assert.IsType<ConfigurationNotifyModel>(models.GetModel("Solvimex.Display.Configuration"));
            Assert.Null(models.GetModel("NoSuchNotification"));
        }
    }
}
