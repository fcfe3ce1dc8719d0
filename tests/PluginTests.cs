/*
 * Drives the built plugin end to end through the stub host. Each test gets its own temporary
 * working folder, so the relative MediaPortal.xml that the Settings helper and the setup form open
 * lies there, and all console output is caught in m_Log for assertions. Tests first write settings
 * and share folders, then send host commands such as open, select, click and enter. They then
 * check the facade's items, labels, open forms, the foreground window and the log. Parallel runs
 * are turned off because the working folder, the console and the window manager are shared by the
 * whole process.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MediaPortal;
using MediaPortal.GUI.Library;
using MediaPortal.Player;
using MediaPortal.Plugins.MySlideShows;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MySlideShows.Tests
{
  // Each test loads the plugin as the example host does, in a new working folder with its
  // own MediaPortal.xml and shares, and drives its windows with the host's commands.
  public class PluginTests : IDisposable
  {
    /// <summary>
    /// This folder holds MySlideShows.dll and data/quarterly.ppt, and the viewer test names it as
    /// PowerPointViewerDirectory.
    /// </summary>
    static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
    static readonly string Plugin = Path.Combine(Bin, "MySlideShows.dll");
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets a fresh random folder.
    /// </summary>
    readonly string m_Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    readonly TextWriter m_Console = Console.Out;
    readonly StringWriter m_Log = new StringWriter();

    [DllImport("user32")]
    static extern IntPtr GetForegroundWindow();

    /// <summary>
    /// The order matters: the console is redirected before Host.Load so the home-button line
    /// reaches m_Log. The player and window statics are reset because they outlive the previous
    /// test.
    /// </summary>
    public PluginTests()
    {
      Directory.CreateDirectory(m_Folder);
      Directory.SetCurrentDirectory(m_Folder);
      Console.SetOut(m_Log);
      g_Player.Paused = false;
      GUIWindowManager.ActiveWindow = null;
      Host.Load(Plugin);
    }
    public void Dispose()
    {
      Console.SetOut(m_Console);
      // The working folder is moved off m_Folder first, since Windows refuses to delete a folder
      // that is a process's current directory.
      Directory.SetCurrentDirectory(Bin);
      Directory.Delete(m_Folder, true);
    }

    #region Helpers
    static void Run(params string[] commands)
    {
      // Commands run synchronously on the test thread, and after each one Host.Execute also prints
      // the active window and its controls to m_Log.
      foreach (string command in commands) Host.Execute(command);
    }
    static string Label(int id)
    {
      return ((GUILabelControl)GUIWindowManager.ActiveWindow.GetControl(id)).Label;
    }
    static GUIFacadeControl Facade()
    {
      // Control 6 is the facade, the same id that 'click 6' and 'enter 6' act on.
      return (GUIFacadeControl)GUIWindowManager.ActiveWindow.GetControl(6);
    }
    // The facade's items as "Label|Label2", in order, or sorted where the file system decides it.
    static string[] Items(bool sorted = false)
    {
      // An item labelled a.ppt with Label2 S1 gives 'a.ppt|S1', and an empty Label2 leaves
      // 'a.ppt|'.
      string[] items = Facade().ListItems.Select(item => item.Label + "|" + item.Label2).ToArray();
      if (sorted) Array.Sort(items, StringComparer.Ordinal);
      return items;
    }
    static void Select(string label)
    {
      Run("select " + Facade().ListItems.FindIndex(item => item.Label == label));
    }
    // Settings of section MySlideshows: key, value, key, value ...
    static void Settings(params string[] entries)
    {
      using (MediaPortal.Profile.Xml xml = new MediaPortal.Profile.Xml("MediaPortal.xml"))
      {
        // Entries must come in pairs, or entries[i + 1] runs past the end of the array.
        for (int i = 0; i < entries.Length; i += 2) xml.SetValue("MySlideshows", entries[i], entries[i + 1]);
      }
    }
    // Makes a share folder with these files (path/name), a real presentation for quarterly.ppt.
    string Share(string name, params string[] files)
    {
      string folder = Path.Combine(m_Folder, name);
      foreach (string file in files)
      {
        string path = Path.Combine(folder, file);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // Every other file holds plain text, so it is not a compound document; broken.ppt relies
        // on this to make the summary fail.
        if (file.EndsWith("quarterly.ppt")) File.Copy(Path.Combine(Bin, "data", "quarterly.ppt"), path);
        else File.WriteAllText(path, "not a presentation");
      }
      return folder;
    }
    // Two shares, S1 with a subfolder, S2, with these extra settings.
    void TwoShares(params string[] settings)
    {
      // S1 holds two presentations, a text file and sub/d.ppt, so the all-files view should show
      // four items across both shares and skip c.txt.
      string s1 = Share("s1", "a.ppt", "b.pps", "c.txt", "sub/d.ppt");
      string s2 = Share("s2", "e.ppt");
      Settings("sharenames", "S1|S2", "sharefolders", s1 + "|" + s2);
      Settings(settings);
    }
    // Leaves window 30000 and opens it again in a newly started host.
    static void Reopen()
    {
      Run("open 30001");
      // Host.Load creates new window instances, so a kept setting can reach the reopened window
      // only through what the plugin stored, not through the old window object.
      GUIWindowManager.ActiveWindow = null;
      Host.Load(Plugin);
      Run("open 30000");
    }
    #endregion

    [Fact]
    public void HomeButtonOpensTheBrowserWindow()
    {
      Assert.Contains("home button [My Slideshows] -> window 30000; plugin MySlideShows by SlideDev", m_Log.ToString());
      Run("open 30000");
      Assert.Equal(30000, GUIWindowManager.ActiveWindow.GetID);
    }

    [Fact]
    public void SetupSavesTheSharesAndTheViewer()
    {
      Run("setup MySlideShows");
      // Single also shows that ShowPlugin returned while the form stays open, since Execute runs
      // on this thread.
      MySlideShowsSetup setup = Application.OpenForms.OfType<MySlideShowsSetup>().Single();
      foreach (string name in new string[] { "One", "Two", "Three" })
      {
        setup.txtShareName.Text = name;
        setup.txtShareFolder.Text = Share(name, name + ".ppt");
        setup.btnAdd.PerformClick();
      }
      // Removing the third row leaves One and Two, which is all the browser lists after OK.
      setup.lvShares.Items[2].Selected = true;
      setup.btnRemove.PerformClick();
      setup.cbViewSystem.SelectedItem = "PowerPointViewer";
      setup.txtViewerDirectory.Text = "/opt/viewer";
      setup.btnOk.PerformClick();
      Assert.Empty(Application.OpenForms.OfType<MySlideShowsSetup>());

      Run("open 30000");
      Assert.Equal(new string[] { "One.ppt|", "Two.ppt|" }, Items());
      MySlideShowInfo.Settings viewer = new MySlideShowInfo.Settings();
      viewer.Load();
      Assert.Equal("PowerPointViewer", viewer.Viewer);
      Assert.Equal("/opt/viewer", viewer.PowerPointViewerDirectory);
    }

    [Fact]
    public void AllFilesListsEveryPresentationInSharesAndSubfolders()
    {
      TwoShares("ViewSharenames", "True");
      Run("open 30000");
      Assert.Equal(new string[] { "a.ppt|S1", "b.pps|S1", "d.ppt|S1/sub", "e.ppt|S2" }, Items(true));
    }

    [Fact]
    public void SharesOpenWithParentItemFirstAndParentGoesBack()
    {
      TwoShares("SlideshowViewType", "1");
      Run("open 30000");
      Assert.Equal(new string[] { "S1|", "S2|" }, Items());
      // Selecting S1 and clicking the facade opens it: '..' comes first, then the sorted files,
      // with c.txt and the sub folder absent.
      Run("select 0", "click 6");
      Assert.Equal("..|", Items()[0]);
      Assert.Equal(new string[] { "..|", "a.ppt|", "b.pps|" }, Items(true));
      Run("select 0", "enter 6");
      Assert.Equal(new string[] { "S1|", "S2|" }, Items());
    }

    [Fact]
    public void FilesSharesButtonSwitchesViewsAndIsKept()
    {
      TwoShares();
      Run("open 30000", "enter 3");
      Assert.Equal("Shares", Label(3));
      Assert.Equal(new string[] { "S1|", "S2|" }, Items());
      Run("click 3");
      Assert.Equal("All files", Label(3));
      Assert.Equal(4, Items().Length);
      Run("click 3");
      Reopen();
      Assert.Equal("Shares", Label(3));
      Assert.Equal(new string[] { "S1|", "S2|" }, Items());
    }

    [Fact]
    public void ViewAsButtonCyclesViewsAndIsKept()
    {
      Run("open 30000");
      Assert.Equal("View: List", Label(2));
      // There are four views, so the fifth step wraps back to Icons. Clicks and enters alternate
      // to check that both the click message and the Enter key press drive the button.
      string[] labels = { "View: Icons", "View: Big icons", "View: Filmstrip", "View: List", "View: Icons" };
      GUIFacadeControl.ViewMode[] views = { GUIFacadeControl.ViewMode.SmallIcons, GUIFacadeControl.ViewMode.LargeIcons, GUIFacadeControl.ViewMode.Filmstrip, GUIFacadeControl.ViewMode.List, GUIFacadeControl.ViewMode.SmallIcons };
      for (int i = 0; i < labels.Length; i++)
      {
        Run(i % 2 == 0 ? "click 2" : "enter 2");
        Assert.Equal(labels[i], Label(2));
        Assert.Equal(views[i], Facade().View);
      }
      Reopen();
      Assert.Equal("View: Icons", Label(2));
      Assert.Equal(GUIFacadeControl.ViewMode.SmallIcons, Facade().View);
    }

    [Fact]
    public void ShareNamesToggleShowsLabel2AndIsKept()
    {
      Share("s1", "a.ppt");
      Settings("sharenames", "S1", "sharefolders", Path.Combine(m_Folder, "s1"));
      // 'click 4' turns share names on, and each 'enter 4' then toggles them, so after two of them
      // the option is on again before Reopen.
      Run("open 30000", "click 4");
      Assert.Equal(new string[] { "a.ppt|S1" }, Items());
      Run("enter 4");
      Assert.Equal(new string[] { "a.ppt|" }, Items());
      Run("enter 4");
      Reopen();
      Assert.True(((GUIToggleButtonControl)GUIWindowManager.ActiveWindow.GetControl(4)).Selected);
      Assert.Equal(new string[] { "a.ppt|S1" }, Items());
      Run("click 4");
      Assert.Equal(new string[] { "a.ppt|" }, Items());
    }

    [Fact]
    public void ChoosingAPresentationShowsItsSummary()
    {
      Settings("sharenames", "S", "sharefolders", Share("s", "quarterly.ppt", "broken.ppt"));
      Run("open 30000");
      Select("quarterly.ppt");
      Run("click 6");
      Assert.Equal(30001, GUIWindowManager.ActiveWindow.GetID);
      Assert.Equal("Quarterly Results", Label(3));
      // The summary date is read as a FILETIME, which DateTime.FromFileTime turns into local time.
      // The expected text is therefore the stored UTC instant in local time, formatted by the
      // current culture.
      Assert.Equal(new DateTime(2006, 3, 14, 9, 30, 0, DateTimeKind.Utc).ToLocalTime().ToString(), Label(5));
      Assert.Equal("Ada Lovelace", Label(7));
      Assert.Equal("Sales figures for the third quarter, by region.", Label(10));

      Run("back");
      Select("broken.ppt");
      // Reading the summary of broken.ppt fails, yet the summary window still opens and an error
      // line reaches the log.
      Run("enter 6");
      Assert.Equal(30001, GUIWindowManager.ActiveWindow.GetID);
      Assert.Contains("Error ", m_Log.ToString());
    }

    [Fact]
    public void StartWithPowerPointRunsTheShowInFrontAndEndsIt()
    {
      Form mediaPortal = new Form();
      // The plugin's foreground handling is checked against this form, which is set as
      // GUIGraphicsContext.ActiveForm.
      GUIGraphicsContext.ActiveForm = mediaPortal.Handle;
      Settings("sharenames", "S", "sharefolders", Share("s", "quarterly.ppt"), "ViewSystem", "Office2003");
      // With no 'select', 'click 6' chooses the facade's current item, which is the only file, and
      // button 11 starts the show.
      Run("open 30000", "click 6", "click 11");
      Assert.True(g_Player.Paused);
      Form show = Application.OpenForms.Cast<Form>().Single(form => form.Text.Contains("quarterly.ppt"));
      Assert.Equal(show.Handle, GetForegroundWindow());

      // Closing the show form raises the slide-show-end event, after which focus must be back on
      // the first form and the presentation closed.
      show.Close();
      Assert.Equal(mediaPortal.Handle, GetForegroundWindow());
      Assert.Contains("presentation closed: " + Path.Combine(m_Folder, "s", "quarterly.ppt"), m_Log.ToString());
      mediaPortal.Dispose();
    }

    [Fact]
    public void StartWithTheViewerRunsPptviewAndResumesThePlayer()
    {
      string file = Path.Combine(Share("s", "quarterly.ppt"), "quarterly.ppt");
      Settings("sharenames", "S", "sharefolders", Path.GetDirectoryName(file), "ViewSystem", "PowerPointViewer", "PowerPointViewerDirectory", Bin);
      Run("open 30000", "click 6", "enter 11");
      // The viewer started from Bin is expected to leave its arguments, one per line, in
      // pptview.log in the working folder.
      Assert.Equal(new string[] { "/S", file }, File.ReadAllLines("pptview.log"));
      Assert.Contains("player paused", m_Log.ToString());
      // The log shows the player was paused for the viewer, and the player is running again once
      // the viewer has returned.
      Assert.False(g_Player.Paused);
    }
  }
}
