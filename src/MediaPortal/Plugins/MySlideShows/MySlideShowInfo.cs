/*
 * Shows the title, author, creation date and comments of the presentation chosen in the
 * MySlideShows browser, read from its document properties with DSOFile, and starts it with the
 * viewer named in MediaPortal.xml. The file path comes from the static MySlideShows.currentFile,
 * so that window must set it before activating this one. For Office2003 the window drives
 * PowerPoint through COM, forces its slideshow window to the front and subscribes to its
 * application events. SlideShowEnd then hands the foreground back, unsubscribes and releases
 * PowerPoint; the viewer choice instead launches pptview.exe as a separate process.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Reflection;
using MediaPortal.GUI.Library;
using MediaPortal.Player;
using MediaPortal.Util;
using MediaPortal.Profile;
using System.Xml.Serialization;
using MediaPortal;
using MediaPortal.Plugins.MySlideShows;
using Microsoft.Office.Core;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using DSOFile;
using Action = MediaPortal.GUI.Library.Action;


namespace MediaPortal.Plugins.MySlideShows
{
  /// <summary>
  /// Implements PowerPoint.EApplication so this window itself can be passed to Advise as the event
  /// sink.
  /// </summary>
  public class MySlideShowInfo : GUIWindow, PowerPoint.EApplication
  {
    #region Skin Variables
    [SkinControlAttribute(3)]	  protected GUILabelControl lblTitle=null;
    [SkinControlAttribute(5)]	  protected GUILabelControl lblDate=null;
    [SkinControlAttribute(7)]	  protected GUILabelControl lblMadeBy=null;
    [SkinControlAttribute(10)]	protected GUITextScrollUpControl txtResume=null;
    #endregion
    #region Enums
    enum Controls
    {
      LABEL_TITLE = 3,
      LABEL_DATE = 5,
      LABEL_MADEBY = 7,
      TEXTBOXUPSCROLL_RESUME = 10,
      BUTTON_START = 11
    };
    enum ViewSystem
    {
      Office2003 = 0,
      OpenOffice = 1,
      PowerPointViewer = 2
    };
    /// <summary>
    /// 161 is the string id shown by GetProperty when a PowerPoint property has no value.
    /// </summary>
    enum Strings
    {
      NOT_AVAILABLE = 161
    };
    #endregion
    #region Variables
    /// <summary>
    /// Set only by StartPresentationWithPPT; GetProperty and SlideShowEnd use them, so a
    /// presentation must have been started through PowerPoint first.
    /// </summary>
    Microsoft.Office.Interop.PowerPoint.Application ppApp;
    Microsoft.Office.Interop.PowerPoint._Presentation ppPres;
    /// <summary>
    /// Filled by Advise in StartPresentationWithPPT; SlideShowEnd hands the cookie back to Unadvise
    /// on the same connection point.
    /// </summary>
    private System.Runtime.InteropServices.UCOMIConnectionPoint m_oConnectionPoint;
    int m_Cookie = 0;

    Settings _Settings = new Settings();

    ViewSystem mViewSystem;
    
    bool useDSOFile = false;

    [DllImport("user32", CharSet = CharSet.Auto)]
    private static extern bool SetForegroundWindow(IntPtr hWnd);
    [DllImport("user32", CharSet = CharSet.Auto)]
    private static extern IntPtr GetForegroundWindow();
    [DllImport("user32", CharSet = CharSet.Auto)]
    private static extern bool BringWindowToTop(IntPtr hWnd);
    [DllImport("user32", CharSet = CharSet.Auto)]
    private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
    [DllImport("user32", CharSet = CharSet.Auto)]
    private static extern bool AttachThreadInput(int nThreadId, int nThreadIdTo, bool bAttach);
    [DllImport("user32", CharSet = CharSet.Auto)]
    private static extern int GetWindowThreadProcessId(IntPtr hWnd, int unused);
    [DllImport("user32", CharSet = CharSet.Auto, SetLastError = false)]
    private static extern bool IsWindowVisible(IntPtr hWnd);
    [DllImport("user32", CharSet = CharSet.Auto, SetLastError = false)]
    private static extern bool IsIconic(IntPtr hWnd);
    #endregion
    #region Serialisation
    /// <summary>
    /// Holds only the viewer choice and the PowerPoint Viewer folder, read from the MySlideshows
    /// section of MediaPortal.xml; this window never writes them back.
    /// </summary>
    [Serializable]
      public class Settings
      {
        #region Variables
        protected string m_strView = "Office2003";
        protected string m_strPPTViewDir = "C:\\Program Files\\Microsoft Office\\PowerPoint Viewer";
        #endregion

        #region Constructor
        public Settings() {  }
        #endregion

        #region Variables
        [XmlElement("ViewSystem")]
        public string Viewer
        {
          get {return m_strView; }
          set {m_strView = value;}
        }
        [XmlElement("PowerPointViewerDirectory")]
        public string PowerPointViewerDirectory			
        {
          get {return m_strPPTViewDir; }
          set {m_strPPTViewDir = value;}
        }
        #endregion
        /// <summary>
        /// Missing keys fall back to the same defaults the fields start with, so an unconfigured
        /// install takes the Office2003 path.
        /// </summary>
        public void Load()
        {
          using (MediaPortal.Profile.Xml xmlreader = new MediaPortal.Profile.Xml("MediaPortal.xml"))
          {
            m_strView       = xmlreader.GetValueAsString("MySlideshows","ViewSystem","Office2003");
            m_strPPTViewDir = xmlreader.GetValueAsString("MySlideshows","PowerPointViewerDirectory","C:\\Program Files\\Microsoft Office\\PowerPoint Viewer");
          }
        }
      }
    #endregion

    #region Constructor
    public MySlideShowInfo()
    {
      // MySlideShows opens this window with its own id plus one, 30000 + 1 = 30001, so the two ids
      // must stay one apart.
      GetID=30001;
    }
    #endregion Constructor

    #region Overrides
    public override bool Init()
    {
      return Load(System.IO.Path.Combine(GUIGraphicsContext.Skin, "myslideshowinfo.xml"));
    }

    /// <summary>
    /// Only key code 0xd on the focused start button is acted on; other key presses stop here
    /// without reaching base.OnAction, while non-key actions go to the base.
    /// </summary>
    public override void OnAction (Action action)
    {
      if (action.wID == Action.ActionType.ACTION_KEY_PRESSED)
      {
        int key = action.m_key.KeyCode;
        if (key == 0xd)
        { // from keyboard
          int id= GetFocusControlId();
          switch (id)
          {
            case (int)Controls.BUTTON_START:
              switch (mViewSystem)
              {
              	case ViewSystem.Office2003:
                  StartPresentationWithPPT();  
                  break;
                case ViewSystem.PowerPointViewer:
                  StartPresentationWithPPTViewer();
                  break;
              }
              break;
          }
        }
      }
      else
      {
        base.OnAction(action);
      }
    }
    public override bool OnMessage(GUIMessage message)
    {
      switch ( message.Message )
      {
        // The base handler runs first so the window's own init is done before OnInit looks up its
        // controls and fills them.
        case GUIMessage.MessageType.GUI_MSG_WINDOW_INIT:
          base.OnMessage(message);
          OnInit();
          return true;
      
        case GUIMessage.MessageType.GUI_MSG_WINDOW_DEINIT:	
          OnDeinit();
          break;

        //Received if the MouseEnter, LeftClickEvent or more of another control is invoked.
        case GUIMessage.MessageType.GUI_MSG_CLICKED:
          base.OnMessage(message);
          //Find the triggerer
          if (message.SenderControlId == (int)Controls.BUTTON_START)
          {            
            switch (mViewSystem)
            {
              case ViewSystem.Office2003:
                StartPresentationWithPPT();              
                break;
              case ViewSystem.PowerPointViewer:
                StartPresentationWithPPTViewer();
                break;
            }
          }
          break;

        default:
          return base.OnMessage(message);
      }
      return true;
    }
    #endregion OverridesInfo

    #region private Methods

    //Win32 support methods
    private static bool SetForegroundWindow(IntPtr window, bool force)
    {
      // Windows may refuse a plain SetForegroundWindow; with force set, this overload attaches the
      // calling thread's input to the foreground window's thread, retries, raises the window,
      // detaches again and reports success only if the window really became foreground.
      IntPtr foreground = GetForegroundWindow();
      if (window == foreground || SetForegroundWindow(window)) return true; if (!force) return false;
      // With no foreground window there is no thread to attach to, so the forced route cannot run.
      if (foreground == IntPtr.Zero) return false;
      if (!AttachThreadInput(AppDomain.GetCurrentThreadId(), GetWindowThreadProcessId(foreground, 0), true)) return false;
      SetForegroundWindow(window);
      BringWindowToTop(window);
      AttachThreadInput(AppDomain.GetCurrentThreadId(), GetWindowThreadProcessId(foreground, 0), false);
      return GetForegroundWindow() == window;
    }
  
    /// <summary>
    /// Runs on every window init, so settings and properties are reread for whatever currentFile
    /// holds at that moment.
    /// </summary>
    private void OnInit()
    {      
      _Settings.Load();
      mViewSystem = StringToViewSystem(_Settings.Viewer);
      
      txtResume       = GetControl((int)Controls.TEXTBOXUPSCROLL_RESUME) as GUITextScrollUpControl;
      lblMadeBy       = GetControl((int)Controls.LABEL_MADEBY)   as GUILabelControl;
      lblDate         = GetControl((int)Controls.LABEL_DATE)     as GUILabelControl;
      lblTitle        = GetControl((int)Controls.LABEL_TITLE)    as GUILabelControl;

      //Load Ppt props using DSOFile
      try
      {
        // Opens the file read-only through DSOFile, which MySlideShows registers with regsvr32;
        // any failure, including a missing label control, is logged and leaves the labels as they
        // were.
        DSOFile.OleDocumentProperties oleDocProps = new OleDocumentPropertiesClass();
        oleDocProps.Open(MySlideShows.currentFile, true, dsoFileOpenOptions.dsoOptionUseMBCStringsForNewSets);
        DSOFile.SummaryProperties props = oleDocProps.SummaryProperties;
        
        lblMadeBy.Label = props.Author;
        lblDate.Label   = props.DateCreated.ToString();
        lblTitle.Label  = props.Title;
        txtResume.Label = props.Comments;

        oleDocProps.Close(false);
      }
      catch (Exception ex)
      {
        Log.Write("Error {0} at Source {1}\n{2}", ex.Message, ex.Source, ex.StackTrace);
      }

    }
    private void OnDeinit()
    {

    }
    /// <summary>
    /// Reads a built-in property by name through late-bound reflection: Item(prop) on the property
    /// collection, then Value on the returned object, falling back to string 161 when the value is
    /// null.
    /// </summary>
    private string GetProperty(string prop)
    {
      object props = ppPres.BuiltInDocumentProperties;
      // Use Reflection to get the Item --
      Type t = props.GetType();
      object p;
      p = t.InvokeMember("Item", BindingFlags.GetProperty, null, props, new object[] { prop });
      // Use Reflection to get the Value --
      Type v = p.GetType();
      object value = v.InvokeMember("Value", BindingFlags.GetProperty, null, p, new object[] { });
      if (value == null) return GUILocalizeStrings.Get((int)Strings.NOT_AVAILABLE);
      return value.ToString();
    }
    /// <summary>
    /// Runs pptview.exe from the configured folder with the path quoted so spaces stay in one
    /// argument; g_Player.Pause is called before the launch and again once StartProcess returns.
    /// </summary>
    private void StartPresentationWithPPTViewer()
    {
      g_Player.Pause();                
      ProcessStartInfo ppProc = new ProcessStartInfo();
      ppProc.FileName = System.IO.Path.Combine(_Settings.PowerPointViewerDirectory, "pptview.exe");
      ppProc.Arguments = "/S \"" + MySlideShows.currentFile + "\"";
	    Utils.StartProcess(ppProc, true);    
      g_Player.Pause();
    }
    /// <summary>
    /// Opens the file read-only without a document window, runs its slideshow and pulls that window
    /// to the front. Subscribing to EApplication events afterwards lets PowerPoint call
    /// SlideShowEnd here; the cookie is kept for Unadvise.
    /// </summary>
    private void StartPresentationWithPPT()
    {
      g_Player.Pause();
      ppApp = new PowerPoint.Application();
      ppPres = ppApp.Presentations.Open(MySlideShows.currentFile, Microsoft.Office.Core.MsoTriState.msoTrue, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse);
      ppPres.SlideShowSettings.Run();    
      SetForegroundWindow((IntPtr)ppPres.SlideShowWindow.HWND,true);

      UCOMIConnectionPointContainer oCPC = (UCOMIConnectionPointContainer) ppApp;
      Guid IID_EApplication = typeof(PowerPoint.EApplication).GUID;
      oCPC.FindConnectionPoint(ref IID_EApplication, out m_oConnectionPoint);
      m_oConnectionPoint.Advise(this, out m_Cookie);
    }
    /// <summary>
    /// Exact, case-sensitive match; any other text, e.g. "office2003", selects PowerPointViewer.
    /// </summary>
    private ViewSystem StringToViewSystem(string strView)
    {
      if (strView == "Office2003") return ViewSystem.Office2003;      
      else if (strView == "PowerPointViewer") return ViewSystem.PowerPointViewer;      
      else if (strView == "OpenOffice") return ViewSystem.OpenOffice;      
      else return ViewSystem.PowerPointViewer;
    }
    #endregion

    /// <summary>
    /// Called by PowerPoint through the Advise subscription when the show ends. The foreground
    /// returns to MediaPortal's form, the sink is unadvised before the presentation closes, the
    /// application wrapper is released with a collection run, and Pause is called to pair with the
    /// one at start.
    /// </summary>
    [DispId(2014)]
    public void SlideShowEnd(PowerPoint.Presentation Pres)
    {      
      SetForegroundWindow(GUIGraphicsContext.ActiveForm, true);    
      m_oConnectionPoint.Unadvise(m_Cookie);                    
      ppPres.Close();
      
      System.Runtime.InteropServices.Marshal.ReleaseComObject(ppApp);
      GC.Collect();
      g_Player.Pause();              
    }
  }
}
