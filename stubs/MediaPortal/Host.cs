// The example host: MediaPortal's part and no more. It loads the plugin DLL named on its
// command line, shows its home button, opens its windows and passes typed commands to them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using MediaPortal.GUI.Library;
using Action = MediaPortal.GUI.Library.Action;

namespace MediaPortal
{
  public class Host
  {
    static List<ISetupForm> m_Plugins = new List<ISetupForm>();

    [DllImport("user32")]
    static extern IntPtr GetForegroundWindow();
    [DllImport("user32")]
    static extern bool SetForegroundWindow(IntPtr hWnd);

    [STAThread]
    public static void Main(string[] args)
    {
      Form main = new Form();
      GUIGraphicsContext.ActiveForm = main.Handle;
      SetForegroundWindow(main.Handle);
      Load(args[0]);
      Thread reader = new Thread(() =>
      {
        string line;
        while ((line = Console.ReadLine()) != null && line != "quit")
        {
          try
          {
            main.Invoke(new MethodInvoker(() => Execute(line)));
          }
          catch (Exception ex)
          {
            Console.WriteLine("error: " + ex.GetBaseException().Message);
          }
        }
        main.Invoke(new MethodInvoker(Application.Exit));
      });
      reader.IsBackground = true;
      reader.Start();
      Application.Run();
    }

    // Loads the strings and skin beside the plugin, creates, initialises and registers its windows.
    public static void Load(string pluginFile)
    {
      string folder = Path.GetDirectoryName(Path.GetFullPath(pluginFile));
      GUILocalizeStrings.Load(Path.Combine(folder, "language"));
      GUIGraphicsContext.Skin = Path.Combine(folder, "skin");
      m_Plugins.Clear();
      foreach (Type type in Assembly.LoadFrom(pluginFile).GetTypes())
      {
        if (!type.IsSubclassOf(typeof(GUIWindow))) continue;
        GUIWindow window = (GUIWindow)Activator.CreateInstance(type);
        window.Init();
        GUIWindowManager.Register(window);
        ISetupForm plugin = window as ISetupForm;
        if (plugin == null) continue;
        m_Plugins.Add(plugin);
        string text, image, imageFocus, picture;
        plugin.GetHome(out text, out image, out imageFocus, out picture);
        Console.WriteLine("home button [{0}] -> window {1}; plugin {2} by {3}: {4}", text, plugin.GetWindowId(), plugin.PluginName(), plugin.Author(), plugin.Description());
      }
    }

    public static void Execute(string line)
    {
      string[] words = line.Split(new char[] { ' ' }, 2);
      string argument = words.Length > 1 ? words[1] : "";
      int id;
      int.TryParse(argument, out id);
      GUIWindow window = GUIWindowManager.ActiveWindow;
      switch (words[0])
      {
        case "open":
          GUIWindowManager.ActivateWindow(id);
          break;
        case "back":
          GUIWindowManager.ShowPreviousWindow();
          break;
        case "setup":
          m_Plugins.Find(plugin => plugin.PluginName() == argument).ShowPlugin();
          break;
        case "select":
          ((GUIFacadeControl)window.ControlList.Find(control => control is GUIFacadeControl)).SelectedListItemIndex = id;
          break;
        case "click":
          GUIToggleButtonControl toggle = window.GetControl(id) as GUIToggleButtonControl;
          if (toggle != null) toggle.Selected = !toggle.Selected;
          window.OnMessage(new GUIMessage(GUIMessage.MessageType.GUI_MSG_CLICKED, id));
          break;
        case "enter":
          window.Focus(id);
          window.OnAction(new Action(Action.ActionType.ACTION_KEY_PRESSED, 0xd));
          break;
        default:
          Console.WriteLine("commands: open <window id>, click <control id>, enter <control id>, select <item>, back, setup <plugin name>, quit");
          break;
      }
      window = GUIWindowManager.ActiveWindow;
      if (window == null) return;
      Console.WriteLine("window {0}{1}", window.GetID, GetForegroundWindow() == GUIGraphicsContext.ActiveForm ? "" : ", behind another window");
      foreach (GUIControl control in window.ControlList) Console.WriteLine(control);
    }
  }
}
