// Stand-in for MediaPortal's player, utilities and settings file (MediaPortal.Player,
// MediaPortal.Util, MediaPortal.Profile): the members that MySlideShows calls, no more.
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using MediaPortal.GUI.Library;

namespace MediaPortal.Player
{
  public class g_Player
  {
    public static bool Paused;

    /// <summary>
    /// No player exists here, so each call only flips Paused and logs it; MediaPortal's g_Player
    /// pauses or resumes whatever is playing.
    /// </summary>
    public static void Pause()
    {
      Paused = !Paused;
      Log.Write(Paused ? "player paused" : "player resumed");
    }
  }
}

namespace MediaPortal.Util
{
  public class Utils
  {
    public static void StartProcess(ProcessStartInfo startInfo, bool waitForExit)
    {
      try
      {
        Process process = Process.Start(startInfo);
        if (waitForExit) process.WaitForExit();
      }
      catch (Exception ex)
      {
        Log.Write("Can't start {0} {1}: {2}", startInfo.FileName, startInfo.Arguments, ex.Message);
      }
    }
  }
}

namespace MediaPortal.Profile
{
  // A settings file: <profile><section name="..."><entry name="...">value</entry></section></profile>
  public class Xml : IDisposable
  {
    string m_FileName;
    XmlDocument m_Document = new XmlDocument();
    bool m_Changed;

    public Xml(string fileName)
    {
      m_FileName = fileName;
      if (File.Exists(fileName)) m_Document.Load(fileName);
      else m_Document.AppendChild(m_Document.CreateElement("profile"));
    }
    XmlElement Entry(string section, string entry)
    {
      return (XmlElement)m_Document.SelectSingleNode("/profile/section[@name='" + section + "']/entry[@name='" + entry + "']");
    }
    public string GetValueAsString(string section, string entry, string defaultValue)
    {
      XmlElement node = Entry(section, entry);
      return node == null ? defaultValue : node.InnerText;
    }
    public int GetValueAsInt(string section, string entry, int defaultValue)
    {
      return int.Parse(GetValueAsString(section, entry, defaultValue.ToString()));
    }
    public bool GetValueAsBool(string section, string entry, bool defaultValue)
    {
      return bool.Parse(GetValueAsString(section, entry, defaultValue.ToString()));
    }
    public void SetValue(string section, string entry, object value)
    {
      XmlElement node = Entry(section, entry);
      if (node == null)
      {
        XmlElement sectionNode = (XmlElement)m_Document.SelectSingleNode("/profile/section[@name='" + section + "']");
        if (sectionNode == null)
        {
          sectionNode = m_Document.CreateElement("section");
          sectionNode.SetAttribute("name", section);
          m_Document.DocumentElement.AppendChild(sectionNode);
        }
        node = m_Document.CreateElement("entry");
        node.SetAttribute("name", entry);
        sectionNode.AppendChild(node);
      }
      node.InnerText = value.ToString();
      m_Changed = true;
    }
    public void Dispose()
    {
      if (m_Changed) m_Document.Save(m_FileName);
    }
  }
}
