// Stand-in for PowerPoint's automation classes (Microsoft.Office.Interop.PowerPoint and
// Microsoft.Office.Core), which need PowerPoint on Windows: the members that MySlideShowInfo
// calls. A slide show is a plain window naming the file; when it is closed the show ends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Microsoft.Office.Core
{
  public enum MsoTriState
  {
    msoFalse,
    msoTrue
  }
}

namespace Microsoft.Office.Interop.PowerPoint
{
  using Microsoft.Office.Core;

  // PowerPoint's event interface, which a sink must implement to be advised.
  public interface EApplication
  {
    [DispId(2014)]
    void SlideShowEnd(Presentation Pres);
  }

  public class Application : UCOMIConnectionPointContainer
  {
    public Presentations Presentations;
    internal ConnectionPoint m_ConnectionPoint = new ConnectionPoint();

    public Application()
    {
      Presentations = new Presentations(this);
    }
    /// <summary>
    /// The riid argument is ignored and the one connection point is always returned, whereas a real
    /// COM container fails with CONNECT_E_NOCONNECTION for an interface it does not source.
    /// </summary>
    public void FindConnectionPoint(ref Guid riid, out UCOMIConnectionPoint ppCP)
    {
      ppCP = m_ConnectionPoint;
    }
    public void EnumConnectionPoints(out UCOMIEnumConnectionPoints ppEnum)
    {
      // This throws here, whereas a real container returns an enumerator of its connection points.
      throw new NotImplementedException();
    }
  }

  public class ConnectionPoint : UCOMIConnectionPoint
  {
    internal Dictionary<int, EApplication> m_Sinks = new Dictionary<int, EApplication>();
    int m_NextCookie = 1;

    public void Advise(object pUnkSink, out int pdwCookie)
    {
      // Like COM: a sink that does not answer for the event interface can't connect.
      EApplication sink = pUnkSink as EApplication;
      if (sink == null) throw new COMException("The sink does not implement EApplication.", unchecked((int)0x80040202));
      pdwCookie = m_NextCookie++;
      m_Sinks[pdwCookie] = sink;
    }
    public void Unadvise(int dwCookie)
    {
      m_Sinks.Remove(dwCookie);
    }
    // Tells each sink that the show ended; like COM, it logs what a sink throws.
    internal void FireSlideShowEnd(Presentation Pres)
    {
      foreach (EApplication sink in new List<EApplication>(m_Sinks.Values))
      {
        try
        {
          sink.SlideShowEnd(Pres);
        }
        catch (Exception ex)
        {
          Console.WriteLine("PowerPoint: event sink failed: " + ex.Message);
        }
      }
    }
    public void GetConnectionInterface(out Guid pIID)
    {
      throw new NotImplementedException();
    }
    public void GetConnectionPointContainer(out UCOMIConnectionPointContainer ppCPC)
    {
      throw new NotImplementedException();
    }
    public void EnumConnections(out UCOMIEnumConnections ppEnum)
    {
      throw new NotImplementedException();
    }
  }

  public class Presentations
  {
    Application m_Application;

    internal Presentations(Application application)
    {
      m_Application = application;
    }
    /// <summary>
    /// ReadOnly, Untitled and WithWindow are ignored here, while PowerPoint honours them.
    /// </summary>
    public Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow)
    {
      if (!File.Exists(FileName)) throw new FileNotFoundException("PowerPoint could not open the file.", FileName);
      return new Presentation(m_Application, FileName);
    }
  }

  public class _Presentation
  {
    public SlideShowSettings SlideShowSettings;
    public SlideShowWindow SlideShowWindow;
    public object BuiltInDocumentProperties;
    internal Application m_Application;
    internal string m_FileName;

    /// <summary>
    /// This only logs, while PowerPoint's Close closes the presentation and its windows.
    /// </summary>
    public void Close()
    {
      Console.WriteLine("PowerPoint: presentation closed: " + m_FileName);
    }
  }

  public class Presentation : _Presentation
  {
    internal Presentation(Application application, string fileName)
    {
      m_Application = application;
      m_FileName = fileName;
      SlideShowSettings = new SlideShowSettings(this);
    }
  }

  public class SlideShowSettings
  {
    Presentation m_Presentation;

    internal SlideShowSettings(Presentation presentation)
    {
      m_Presentation = presentation;
    }
    public SlideShowWindow Run()
    {
      Form show = new Form();
      show.Text = "Slide Show - " + Path.GetFileName(m_Presentation.m_FileName);
      show.WindowState = FormWindowState.Maximized;
      show.KeyPreview = true;
      show.KeyDown += (sender, e) => { if (e.KeyCode == Keys.Escape) show.Close(); };
      Label label = new Label();
      label.Text = m_Presentation.m_FileName;
      label.Dock = DockStyle.Fill;
      label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      show.Controls.Add(label);
      show.FormClosed += (sender, e) =>
      {
        Console.WriteLine("PowerPoint: slide show ended: " + m_Presentation.m_FileName);
        m_Presentation.m_Application.m_ConnectionPoint.FireSlideShowEnd(m_Presentation);
      };
      show.Show();
      Console.WriteLine("PowerPoint: slide show running: " + m_Presentation.m_FileName);
      m_Presentation.SlideShowWindow = new SlideShowWindow(show);
      return m_Presentation.SlideShowWindow;
    }
  }

  public class SlideShowWindow
  {
    internal Form m_Form;

    internal SlideShowWindow(Form form)
    {
      m_Form = form;
    }
    public int HWND { get { return (int)m_Form.Handle; } }
  }
}
