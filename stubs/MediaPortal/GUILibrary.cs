// Stand-in for MediaPortal's GUI library (MediaPortal.GUI.Library), which only runs inside
// MediaPortal on Windows: the members that MySlideShows and the example host call, no more.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace MediaPortal.GUI.Library
{
  #region Controls
  public class GUIControl
  {
    public int GetID;
    public GUIWindow ParentWindow;
    public virtual void OnAction(Action action) { }
  }

  public class GUILabelControl : GUIControl
  {
    public string Label = "";
    public override string ToString() { return "label " + GetID + ": " + Label; }
  }

  public class GUITextScrollUpControl : GUILabelControl
  {
  }

  public class GUIButtonControl : GUILabelControl
  {
    public override string ToString() { return "button " + GetID + ": [" + Label + "]"; }
  }

  public class GUIToggleButtonControl : GUIButtonControl
  {
    public bool Selected;
    // A toggle button flips itself on Enter and tells its window, as a click does.
    public override void OnAction(Action action)
    {
      if (action.wID != Action.ActionType.ACTION_KEY_PRESSED || action.m_key.KeyCode != 0xd) return;
      Selected = !Selected;
      ParentWindow.OnMessage(new GUIMessage(GUIMessage.MessageType.GUI_MSG_CLICKED, GetID));
    }
    public override string ToString() { return "toggle " + GetID + ": [" + (Selected ? "x" : " ") + "] " + Label; }
  }

  public class GUIListItem
  {
    public string Label = "";
    public string Label2 = "";
    public string Path = "";
  }

  public class GUIFacadeControl : GUIControl
  {
    public enum ViewMode
    {
      List,
      SmallIcons,
      LargeIcons,
      Filmstrip
    }
    public ViewMode View = ViewMode.List;
    public List<GUIListItem> ListItems = new List<GUIListItem>();
    public int SelectedListItemIndex;
    public GUIListItem SelectedListItem { get { return ListItems[SelectedListItemIndex]; } }
    public void Add(GUIListItem item) { ListItems.Add(item); }
    public void Clear() { ListItems.Clear(); SelectedListItemIndex = 0; }
    public override string ToString()
    {
      string text = "facade " + GetID + " (" + View + "):";
      for (int i = 0; i < ListItems.Count; i++)
        text += "\n  " + i + (i == SelectedListItemIndex ? " > " : "   ") + ListItems[i].Label + "  " + ListItems[i].Label2;
      return text;
    }
  }
  #endregion

  #region Window
  [AttributeUsage(AttributeTargets.Field)]
  public class SkinControlAttribute : Attribute
  {
    /// <summary>
    /// The id is dropped, and Load binds no fields to controls; in MediaPortal, loading a window
    /// fills each field marked with this attribute with the skin control of that id.
    /// </summary>
    public SkinControlAttribute(int id) { }
  }

  public class GUIWindow
  {
    public int GetID;
    public List<GUIControl> ControlList = new List<GUIControl>();
    protected int m_FocusControlId;

    public virtual bool Init() { return true; }

    // Builds the controls from a skin file: <window><id/><controls><control><type/><id/><label/></control></controls></window>
    public bool Load(string skinFile)
    {
      XmlDocument doc = new XmlDocument();
      doc.Load(skinFile);
      foreach (XmlNode node in doc.SelectNodes("/window/controls/control"))
      {
        GUIControl control;
        switch (node["type"].InnerText)
        {
          case "label": control = new GUILabelControl(); break;
          case "textboxscrollup": control = new GUITextScrollUpControl(); break;
          case "button": control = new GUIButtonControl(); break;
          case "togglebutton": control = new GUIToggleButtonControl(); break;
          default: control = new GUIFacadeControl(); break;
        }
        control.GetID = int.Parse(node["id"].InnerText);
        control.ParentWindow = this;
        XmlElement label = node["label"];
        int stringId;
        if (label != null)
          ((GUILabelControl)control).Label = int.TryParse(label.InnerText, out stringId) ? GUILocalizeStrings.Get(stringId) : label.InnerText;
        ControlList.Add(control);
      }
      return true;
    }
    public GUIControl GetControl(int id)
    {
      return ControlList.Find(control => control.GetID == id);
    }
    public int GetFocusControlId() { return m_FocusControlId; }
    public void Focus(int id) { m_FocusControlId = id; }
    public virtual void OnAction(Action action)
    {
      GUIControl focused = GetControl(m_FocusControlId);
      if (focused != null) focused.OnAction(action);
    }
    public virtual bool OnMessage(GUIMessage message) { return true; }
  }

  public class GUIMessage
  {
    public enum MessageType
    {
      GUI_MSG_WINDOW_INIT,
      GUI_MSG_WINDOW_DEINIT,
      GUI_MSG_CLICKED
    }
    public MessageType Message;
    public int SenderControlId;
    public GUIMessage(MessageType message, int senderControlId)
    {
      Message = message;
      SenderControlId = senderControlId;
    }
  }

  public class Key
  {
    public int KeyCode;
  }

  public class Action
  {
    public enum ActionType
    {
      ACTION_KEY_PRESSED
    }
    public ActionType wID;
    public Key m_key = new Key();
    public Action(ActionType action, int keyCode)
    {
      wID = action;
      m_key.KeyCode = keyCode;
    }
  }

  public class GUIWindowManager
  {
    static Dictionary<int, GUIWindow> m_Windows = new Dictionary<int, GUIWindow>();
    static Stack<int> m_History = new Stack<int>();
    public static GUIWindow ActiveWindow;

    public static void Register(GUIWindow window) { m_Windows[window.GetID] = window; }
    public static void ActivateWindow(int id)
    {
      if (ActiveWindow != null)
      {
        m_History.Push(ActiveWindow.GetID);
        ActiveWindow.OnMessage(new GUIMessage(GUIMessage.MessageType.GUI_MSG_WINDOW_DEINIT, 0));
      }
      ActiveWindow = m_Windows[id];
      ActiveWindow.OnMessage(new GUIMessage(GUIMessage.MessageType.GUI_MSG_WINDOW_INIT, 0));
    }
    public static void ShowPreviousWindow()
    {
      if (m_History.Count == 0) return;
      ActivateWindow(m_History.Pop());
      m_History.Pop();
    }
  }
  #endregion

  #region Host services
  public class GUIGraphicsContext
  {
    public static string Skin = "";
    public static IntPtr ActiveForm;
  }

  // Strings files: <strings><string id="30001">My Slideshows</string></strings>
  public class GUILocalizeStrings
  {
    static Dictionary<int, string> m_Strings = new Dictionary<int, string>();

    public static void Load(string folder)
    {
      foreach (string file in Directory.GetFiles(folder, "*.xml"))
      {
        XmlDocument doc = new XmlDocument();
        doc.Load(file);
        foreach (XmlElement node in doc.SelectNodes("/strings/string"))
          m_Strings[int.Parse(node.GetAttribute("id"))] = node.InnerText;
      }
    }
    public static string Get(int id)
    {
      string text;
      return m_Strings.TryGetValue(id, out text) ? text : "";
    }
  }

  public interface ISetupForm
  {
    bool CanEnable();
    bool HasSetup();
    string PluginName();
    bool DefaultEnabled();
    int GetWindowId();
    bool GetHome(out string strButtonText, out string strButtonImage, out string strButtonImageFocus, out string strPictureImage);
    string Author();
    string Description();
    void ShowPlugin();
  }

  public class Log
  {
    /// <summary>
    /// This stub writes each message to the console, while MediaPortal's Log writes to its log
    /// file.
    /// </summary>
    public static void Write(string format, params object[] args)
    {
      Console.WriteLine(args.Length == 0 ? format : string.Format(format, args));
    }
  }
  #endregion
}
