/*
 * Lists .ppt and .pps files from shares kept in MediaPortal.xml as two parallel '|'-separated
 * lists of names and folders. In the all-files view every share is walked recursively into one
 * flat list; in the shares view the shares are listed and OnFacadeViewClick steps into folders one
 * level at a time, adding ".." entries. A chosen file's path goes into the static currentFile
 * before window GetID+1 opens. View mode, view type and the share-name column are loaded on init
 * and saved on deinit; ISetupForm supplies the plugin registration.
 */
#region Usings
using System;
using System.Diagnostics;
using System.IO;
using MediaPortal.GUI.Library;
using MediaPortal.Player;
using MediaPortal.Util;
using MediaPortal.Profile;
using System.Xml.Serialization;
using System.Windows.Forms;
using MediaPortal;
using MediaPortal.Plugins.MySlideShows;
using Action = MediaPortal.GUI.Library.Action;
#endregion

namespace MediaPortal.Plugins.MySlideShows
{
  public class MySlideShows : GUIWindow, ISetupForm
  {
    #region Skin Variables
    [SkinControlAttribute(2)]	protected GUIButtonControl btnViewAs=null;
    [SkinControlAttribute(4)]	protected GUIToggleButtonControl tbtSharenames=null;
    [SkinControlAttribute(6)]	protected GUIFacadeControl facadeView=null;
    [SkinControlAttribute(3)]	protected GUIButtonControl	btnFilesShares=null;
    #endregion
    #region Member Variables
    
    Settings _Settings = new Settings();
    
    /// <summary>
    /// Static so MySlideShowInfo can read it; holds the last clicked item's path, whether file or
    /// folder.
    /// </summary>
    public static string currentFile = "";
    protected string[] mFileToSharenames;
    #endregion
    #region Enums

    enum Controls
    {
      BUTTON_VIEWAS = 2,
      BUTTON_FILES_SHARES = 3,
      TOGGLE_SHARENAMES = 4,
      CONTROL_FACADE_VIEW = 6
    }
    /// <summary>
    /// Stored as an int; VT_ALLFILES flattens all shares recursively, VT_SHARES browses one folder
    /// at a time.
    /// </summary>
    enum ViewTypes
    {
      VT_ALLFILES = 0,
      VT_SHARES = 1
    }
    enum Strings
    {
      SHOW_LIST = 101,
      SHOW_ICONS = 100,
      SHOW_BIG_ICONS = 417,
      SHOW_FILM_STRIP = 733,
      LABEL_MYSLIDESHOWS = 30001,
      LABEL_ALLFILES = 30004,
      LABEL_SHARES = 30005
    }
    #endregion
    #region Serialisation
    [Serializable]
    public class Settings 
    {   
      #region Variables
      protected string m_strNames =""; 
      protected string m_strFolders =""; 
      protected GUIFacadeControl.ViewMode m_ViewMode=GUIFacadeControl.ViewMode.List;
      protected int m_ViewType = (int)ViewTypes.VT_ALLFILES;
      protected bool m_ViewShareNames = false;      
      #endregion 

      #region Constructor
      public Settings() { }
      #endregion

      #region Variables
      [XmlElement("sharenames")]
      public string sharenames
      {
          get {return m_strNames; }
          set {m_strNames = value;}
      }

      [XmlElement("sharefolders")]
      public string sharefolders			
      {
          get {return m_strFolders; }
          set {m_strFolders = value;}
      }

      [XmlElement("FacadeViewMode")]
      public GUIFacadeControl.ViewMode FacadeViewMode
      {
          get {return m_ViewMode; }
          set {m_ViewMode = value;}
      }
      [XmlElement("SlideshowViewType")]
      public int SlideshowViewType
      {
        get { return m_ViewType; }
        set { m_ViewType = value; }
      }

      [XmlElement("ViewSharenames")]
      public bool ViewShareNames
      {
        get { return m_ViewShareNames; }
        set { m_ViewShareNames = value; }
      }
      #endregion
      /// <summary>
      /// Share names and folders are only read here, never written by Save. The button is passed in
      /// because its label doubles as the view-type state read by OnChangeFilesShares; only the
      /// shares type relabels it, otherwise the skin's label stays.
      /// </summary>
      public void Load(GUIButtonControl btnFileShares)
      {
        using (MediaPortal.Profile.Xml xmlreader=new MediaPortal.Profile.Xml("MediaPortal.xml"))
        {
          m_strNames = xmlreader.GetValueAsString("MySlideshows","sharenames","");
          m_strFolders = xmlreader.GetValueAsString("MySlideshows","sharefolders","");
          // Stored as its int value under SlideshowViewMode, the same key Save writes.
          m_ViewMode = (GUIFacadeControl.ViewMode)xmlreader.GetValueAsInt("MySlideshows","SlideshowViewMode",(int)GUIFacadeControl.ViewMode.List);
          m_ViewType = xmlreader.GetValueAsInt("MySlideshows","SlideshowViewType",(int)ViewTypes.VT_ALLFILES);
          if (m_ViewType == (int)ViewTypes.VT_SHARES)
            btnFileShares.Label = GUILocalizeStrings.Get((int)Strings.LABEL_SHARES);
          m_ViewShareNames = xmlreader.GetValueAsBool("MySlideshows","ViewSharenames",false);
        }
      }
      /// <summary>
      /// Writes only the three view preferences; the share lists are left untouched.
      /// </summary>
      public void Save()
      {
        using (MediaPortal.Profile.Xml xmlwriter=new MediaPortal.Profile.Xml("MediaPortal.xml"))
        {
          xmlwriter.SetValue("MySlideshows","SlideshowViewMode", (int)m_ViewMode);
          xmlwriter.SetValue("MySlideshows","SlideshowViewType", m_ViewType);
          xmlwriter.SetValue("MySlideshows","ViewSharenames", m_ViewShareNames);
        }
      }
    }

    #endregion

    #region Constructor
    public MySlideShows()
    {
      // MySlideShowInfo uses 30001, one above this id, which OnFacadeViewClick relies on.
      GetID=30000;
    }
    #endregion Constructor

    #region Overrides
    public override bool Init()
    {
      return Load(Path.Combine(GUIGraphicsContext.Skin, "myslideshows.xml"));
    }
    /// <summary>
    /// Every action reaches the base first; key code 0xd then runs the handler of the focused
    /// control, while the toggle is left to its click message.
    /// </summary>
    public override void OnAction(Action action)
    {
      base.OnAction(action);
      if (action.wID == Action.ActionType.ACTION_KEY_PRESSED)
      {
        int key = action.m_key.KeyCode;
        if (key == 0xd)
        { // from keyboard
          int id= GetFocusControlId();
          switch (id)
          {
          	case (int)Controls.BUTTON_VIEWAS:
              OnChangeViewAs();        
          		break;
            case (int)Controls.BUTTON_FILES_SHARES:
              OnChangeFilesShares();
              break;
            case (int)Controls.CONTROL_FACADE_VIEW:
              OnFacadeViewClick();
              break;  
            case (int)Controls.TOGGLE_SHARENAMES:
              break;
          }
        }
      }
    }
    /// <summary>
    /// Base handling runs for every message before the switch, and the method always reports the
    /// message handled.
    /// </summary>
    public override bool OnMessage(GUIMessage message)
    {
      base.OnMessage(message);

      switch ( message.Message )
      {
        case GUIMessage.MessageType.GUI_MSG_WINDOW_INIT:
          OnInit();
          return true;
      
        case GUIMessage.MessageType.GUI_MSG_WINDOW_DEINIT:	
          OnDeinit();
          break;

        //Received if the MouseEnter, LeftClickEvent or more of another control is invoked.
        case GUIMessage.MessageType.GUI_MSG_CLICKED:
          //Find the triggerer
          if (message.SenderControlId == (int)Controls.BUTTON_VIEWAS)
          {
            OnChangeViewAs();
          }
          else if (message.SenderControlId == (int)Controls.CONTROL_FACADE_VIEW)
          {
            OnFacadeViewClick();
          }
          else if (message.SenderControlId == (int)Controls.BUTTON_FILES_SHARES)
          {
            OnChangeFilesShares();
          }
          else if (message.SenderControlId == (int)Controls.TOGGLE_SHARENAMES)
          {            
            OnToggleSharenames();
          }
          break;
      }
      return true;
    }
    #endregion

    #region ISetupForm Methods
      public bool CanEnable()
      {
        return true;
      }
      public bool HasSetup()
      {
        return true;
      }
      public string PluginName()
      {
        return "MySlideShows";
      }
      public bool DefaultEnabled()
      {
        return true;
      }
      public int GetWindowId()
      {
        return GetID;
      }
      public bool GetHome(out string strButtonText, out string strButtonImage, out string strButtonImageFocus, out string strPictureImage)
      {
        strButtonText=GUILocalizeStrings.Get((int)Strings.LABEL_MYSLIDESHOWS);
        strButtonImage=@"";
        strButtonImageFocus=@"";
        strPictureImage=@"hover_my example.png";
        return true;
      }
      public string Author()
      {
        return "SlideDev";
      }
      public string Description()
      {
        return "MySlideShows is a plugin that allows you to browse and start Powerpoint Presentations";
      }
      public void ShowPlugin()
      {               
        MySlideShowsSetup setup = new MySlideShowsSetup();
        setup.Show();                            
      }
    #endregion

    #region Private Methods
    /// <summary>
    /// Controls are looked up before settings load, since Load relabels the files/shares button.
    /// </summary>
    private void OnInit()
    {
      
      facadeView = GetControl((int)Controls.CONTROL_FACADE_VIEW) as GUIFacadeControl;
      btnFilesShares = GetControl((int)Controls.BUTTON_FILES_SHARES) as GUIButtonControl;
      btnViewAs = GetControl((int)Controls.BUTTON_VIEWAS)      as GUIButtonControl;
      tbtSharenames = GetControl((int)Controls.TOGGLE_SHARENAMES) as GUIToggleButtonControl;
      _Settings.Load(btnFilesShares);
      tbtSharenames.Selected = _Settings.ViewShareNames;

      // Silently registers dsofile.dll with regsvr32 on each init; MySlideShowInfo creates the
      // DSOFile COM class to read presentation properties.
      ProcessStartInfo pptRegProc = new ProcessStartInfo();
      pptRegProc.FileName = "regsvr32.exe";
      pptRegProc.Arguments = "/s dsofile.dll";
      Utils.StartProcess(pptRegProc, true);      

      facadeView.View = _Settings.FacadeViewMode;
            
      // Labels the view button after the restored mode; a mode not listed leaves the skin's label.
      switch (_Settings.FacadeViewMode)
      {
        case GUIFacadeControl.ViewMode.List :
          btnViewAs.Label = GUILocalizeStrings.Get((int)Strings.SHOW_LIST);
          break;
        case GUIFacadeControl.ViewMode.SmallIcons :
          btnViewAs.Label = GUILocalizeStrings.Get((int)Strings.SHOW_ICONS);
          break;
        case GUIFacadeControl.ViewMode.LargeIcons :
          btnViewAs.Label = GUILocalizeStrings.Get((int)Strings.SHOW_BIG_ICONS);
          break;
        case GUIFacadeControl.ViewMode.Filmstrip :
          btnViewAs.Label = GUILocalizeStrings.Get((int)Strings.SHOW_FILM_STRIP);
          break;
      }
      LoadFiles();
    }

    /// <summary>
    /// Adds one folder's presentations to the facade. In the shares view a non-root call first adds
    /// a ".." item; for a share folder its Path is left unset, otherwise it is the parent, e.g.
    /// D:\Shows\Work gives D:\Shows. In the all-files view it recurses into every subfolder,
    /// appending the subfolder's last segment with its separator to the share name, so share Talks
    /// and folder D:\Shows\Work give Talks\Work.
    /// </summary>
    private void SearchFiles(string dir, string sharename, bool isShare, bool isRoot)
    {              
      if (_Settings.SlideshowViewType == (int)ViewTypes.VT_SHARES && (!isRoot))
      {
        GUIListItem pItem= new GUIListItem();
        pItem.Label = "..";
        if (!isShare) pItem.Path = dir.Substring(0, dir.LastIndexOf(Path.DirectorySeparatorChar));        
        
        if (_Settings.ViewShareNames) pItem.Label2 = sharename;
        facadeView.Add(pItem);        
      }

      string[] files = Directory.GetFiles(dir, "*");            
      
      foreach (string file in files)
      {
        FileInfo flInfo = new FileInfo(file);        
        // Extension includes the dot and the match is case-sensitive, so .PPT or .ppsx files are
        // skipped.
        if (flInfo.Extension == ".ppt" || flInfo.Extension == ".pps")
        {
          GUIListItem pItem= new GUIListItem();
          pItem.Label = flInfo.Name;
          pItem.Path = flInfo.FullName;          
          if (_Settings.ViewShareNames) pItem.Label2 = sharename;
          facadeView.Add(pItem);
        }                
      }

      //Subfolders
      if (_Settings.SlideshowViewType == (int)ViewTypes.VT_ALLFILES) // ONLY IF WHOLE FOLDERS VIEW AVAIL
      {
        string[] subfolders = Directory.GetDirectories(dir, "*");      
        foreach (string subfolder in subfolders)
        {
          SearchFiles(subfolder, sharename+subfolder.Substring(subfolder.LastIndexOf(Path.DirectorySeparatorChar)), false, false);
        }
      }
    }
    /// <summary>
    /// Rebuilds the facade from settings, leaving it empty when no folders are set. Both lists are
    /// split on '|' and indexed together, so sharenames needs at least as many entries as
    /// sharefolders; e.g. names "Talks|Home" with folders "D:\Talks|E:\Home" give two shares.
    /// </summary>
    private void LoadFiles()
    {
      facadeView.Clear();            
      char[] delims = new char[1];
      delims[0] = '|';
      
      if (_Settings.sharefolders.Length == 0) return;
      string[] sharenames = _Settings.sharenames.Split(delims);
      string[] sharefolders = _Settings.sharefolders.Split(delims);      
      if (_Settings.SlideshowViewType == (int)ViewTypes.VT_ALLFILES)
      {                
        for (int cnt = 0;cnt < sharefolders.Length; cnt++)
        {          
          SearchFiles(sharefolders[cnt], sharenames[cnt], true, true);
        }
      }
      else
      {       
        // Shares view: one item per share, labelled with its name, and the files/shares button
        // relabelled so its label matches the stored type.
        btnFilesShares.Label = GUILocalizeStrings.Get((int)Strings.LABEL_SHARES);    
        facadeView.Clear();
        for (int cnt = 0;cnt < sharefolders.Length; cnt++)
        {         
          GUIListItem pItem = new GUIListItem();
          pItem.Label = sharenames[cnt];
          pItem.Path = sharefolders[cnt];          
          if (_Settings.ViewShareNames) pItem.Label2 = sharenames[cnt];          
          facadeView.Add(pItem);          
        }
      }
    }
    /// <summary>
    /// Persists the view choices when leaving the window.
    /// </summary>
    private void OnDeinit()
    {
      _Settings.Save();
    }		
    private void OnSelectItem()
    {
    }	
    /// <summary>
    /// Cycles List, SmallIcons, LargeIcons, Filmstrip and back to List; the label names the new
    /// mode, which is stored for Save before the list reloads.
    /// </summary>
    private void OnChangeViewAs()
    {      
      switch (facadeView.View)
      {
        case GUIFacadeControl.ViewMode.List : 
          facadeView.View=GUIFacadeControl.ViewMode.SmallIcons;
          btnViewAs.Label=GUILocalizeStrings.Get((int)Strings.SHOW_ICONS);
          break;
        case GUIFacadeControl.ViewMode.SmallIcons : 
          facadeView.View=GUIFacadeControl.ViewMode.LargeIcons;
          btnViewAs.Label=GUILocalizeStrings.Get((int)Strings.SHOW_BIG_ICONS);
          break;
        case GUIFacadeControl.ViewMode.LargeIcons : 
          facadeView.View=GUIFacadeControl.ViewMode.Filmstrip;
          btnViewAs.Label=GUILocalizeStrings.Get((int)Strings.SHOW_FILM_STRIP);
          break;
        case GUIFacadeControl.ViewMode.Filmstrip : 
          facadeView.View=GUIFacadeControl.ViewMode.List;
          btnViewAs.Label=GUILocalizeStrings.Get((int)Strings.SHOW_LIST);
          break;
      }
      _Settings.FacadeViewMode=facadeView.View;      
      LoadFiles();
    }
    /// <summary>
    /// An item whose path is an existing file becomes currentFile and opens the info window, 30000
    /// + 1 = 30001. Anything else is treated as a folder: the list is cleared and either rebuilt as
    /// the share list when the path is empty, or filled by SearchFiles with isRoot false, so a ".."
    /// entry is always added.
    /// </summary>
    private void OnFacadeViewClick()
    {      
      
      currentFile = facadeView.SelectedListItem.Path;
      string sharename = facadeView.SelectedListItem.Label2;

      if (File.Exists(currentFile))
      {        
        GUIWindowManager.ActivateWindow(GetID+1);        
      }
      else
      {
        facadeView.Clear();
        Log.Write("Search "+currentFile);
        char[] delims = new char[1];
        delims[0] = '|';
        string[] sharefolders = _Settings.sharefolders.Split(delims); 
        if (currentFile == "")
        {
          string[] sharenames = _Settings.sharenames.Split(delims);
          for (int cnt = 0; cnt < sharefolders.Length; cnt++)
          {
            GUIListItem pItem = new GUIListItem();            
            pItem.Label = sharenames[cnt];
            pItem.Path = sharefolders[cnt];
            if (_Settings.ViewShareNames) pItem.Label2 = sharenames[cnt];
            facadeView.Add(pItem);
          }  
        }
        else
        {
          bool isShare = false;
          // An exact match with a configured folder marks a share root, so its ".." entry gets no
          // parent path.
          foreach (string folder in sharefolders)
          {
            if (currentFile == folder)
            {
              isShare = true;
            }          
          }
          SearchFiles(currentFile, sharename , isShare, false);
        }
        
      }
    }
    /// <summary>
    /// Copies the toggle into settings and reloads so Label2 shows or hides share names.
    /// </summary>
    private void OnToggleSharenames()
    {
      if (tbtSharenames.Selected)
      {
        _Settings.ViewShareNames = true;       
      }
      else _Settings.ViewShareNames = false;
      
      LoadFiles();
    }
    /// <summary>
    /// The current type is read from the button's label: if it shows LABEL_ALLFILES the window
    /// switches to shares, otherwise to all files; LoadFiles then rebuilds the list.
    /// </summary>
    private void OnChangeFilesShares()
    {
      if (btnFilesShares.Label == GUILocalizeStrings.Get((int)Strings.LABEL_ALLFILES))
      {
        _Settings.SlideshowViewType = (int)ViewTypes.VT_SHARES;
        btnFilesShares.Label = GUILocalizeStrings.Get((int)Strings.LABEL_SHARES);                
        facadeView.Clear();
      }
      else
      {
        _Settings.SlideshowViewType = (int)ViewTypes.VT_ALLFILES;
        btnFilesShares.Label = GUILocalizeStrings.Get((int)Strings.LABEL_ALLFILES);    
      }          
      LoadFiles();
    }
    #endregion
  }
}
