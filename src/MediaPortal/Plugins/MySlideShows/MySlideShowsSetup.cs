/*
 * Edits the plugin's shares and its viewer choice in a form whose controls are internal, so tests
 * can fill and click them. The constructor lays out every control through AddControl and only then
 * calls LoadSettings. LoadSettings fills the share list from the two '|'-separated settings and
 * fills the viewer fields from MySlideShowInfo.Settings. The list rows are the only working copy:
 * Add and Remove change the rows, and OnOk turns them back into the two parallel strings, writes
 * them with the viewer fields and closes the form. Closing the form any other way writes nothing.
 */
#region Usings
using System;
using System.Drawing;
using System.Windows.Forms;
#endregion

namespace MediaPortal.Plugins.MySlideShows
{
  // The plugin's setup: the shares, the viewer and the PowerPoint Viewer's folder, kept in
  // MediaPortal.xml, section MySlideshows, where MySlideShows and MySlideShowInfo read them.
  public class MySlideShowsSetup : Form
  {
    #region Controls
    internal ListView lvShares = new ListView();
    internal TextBox txtShareName = new TextBox();
    internal TextBox txtShareFolder = new TextBox();
    internal Button btnAdd = new Button();
    internal Button btnRemove = new Button();
    internal ComboBox cbViewSystem = new ComboBox();
    internal TextBox txtViewerDirectory = new TextBox();
    internal Button btnOk = new Button();
    #endregion

    #region Constructor
    public MySlideShowsSetup()
    {
      Text = "MySlideShows Setup";
      ClientSize = new Size(440, 330);
      lvShares.View = View.Details;
      lvShares.FullRowSelect = true;
      lvShares.Columns.Add("Name", 120);
      lvShares.Columns.Add("Folder", 280);
      // AddControl keeps the control's default height, so the list's taller height is set on the
      // returned control afterwards.
      AddControl(lvShares, "", 10, 10, 420).Height = 150;
      AddControl(new Label(), "Name", 10, 170, 50);
      AddControl(txtShareName, "", 60, 170, 120);
      AddControl(new Label(), "Folder", 190, 170, 50);
      AddControl(txtShareFolder, "", 240, 170, 190);
      AddControl(btnAdd, "Add", 10, 200, 80).Click += new EventHandler(OnAdd);
      AddControl(btnRemove, "Remove", 100, 200, 80).Click += new EventHandler(OnRemove);
      AddControl(new Label(), "Viewer", 10, 240, 170);
      cbViewSystem.DropDownStyle = ComboBoxStyle.DropDownList;
      cbViewSystem.Items.AddRange(new object[] { "Office2003", "PowerPointViewer" });
      AddControl(cbViewSystem, "", 190, 240, 240);
      AddControl(new Label(), "PowerPoint Viewer folder", 10, 270, 170);
      AddControl(txtViewerDirectory, "", 190, 270, 240);
      AddControl(btnOk, "OK", 350, 300, 80).Click += new EventHandler(OnOk);
      LoadSettings();
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Sets the text and the position but keeps the control's current height. It returns the
    /// control so the constructor can chain a Height or a Click handler onto it.
    /// </summary>
    private Control AddControl(Control control, string text, int x, int y, int width)
    {
      control.Text = text;
      control.SetBounds(x, y, width, control.Height);
      Controls.Add(control);
      return control;
    }
    private void LoadSettings()
    {
      using (MediaPortal.Profile.Xml xmlreader = new MediaPortal.Profile.Xml("MediaPortal.xml"))
      {
        string[] sharenames = xmlreader.GetValueAsString("MySlideshows", "sharenames", "").Split('|');
        string folders = xmlreader.GetValueAsString("MySlideshows", "sharefolders", "");
        string[] sharefolders = folders.Split('|');
        // Names and folders pair by position, so 'S1|S2' with '/a|/b' gives the rows (S1, /a) and
        // (S2, /b). The Length check is needed because splitting an empty string gives one empty
        // entry, which would otherwise add a blank row.
        for (int cnt = 0; folders.Length > 0 && cnt < sharefolders.Length; cnt++)
        {
          lvShares.Items.Add(new ListViewItem(new string[] { sharenames[cnt], sharefolders[cnt] }));
        }
      }
      MySlideShowInfo.Settings viewer = new MySlideShowInfo.Settings();
      viewer.Load();
      cbViewSystem.SelectedItem = viewer.Viewer;
      txtViewerDirectory.Text = viewer.PowerPointViewerDirectory;
    }
    private void OnAdd(object sender, EventArgs e)
    {
      lvShares.Items.Add(new ListViewItem(new string[] { txtShareName.Text, txtShareFolder.Text }));
      txtShareName.Text = "";
      txtShareFolder.Text = "";
    }
    private void OnRemove(object sender, EventArgs e)
    {
      // Only the first selected row is removed; with no row selected nothing happens.
      if (lvShares.SelectedItems.Count > 0) lvShares.SelectedItems[0].Remove();
    }
    private void OnOk(object sender, EventArgs e)
    {
      string[] sharenames = new string[lvShares.Items.Count];
      string[] sharefolders = new string[lvShares.Items.Count];
      for (int cnt = 0; cnt < lvShares.Items.Count; cnt++)
      {
        sharenames[cnt] = lvShares.Items[cnt].SubItems[0].Text;
        sharefolders[cnt] = lvShares.Items[cnt].SubItems[1].Text;
      }
      using (MediaPortal.Profile.Xml xmlwriter = new MediaPortal.Profile.Xml("MediaPortal.xml"))
      {
        // Joining with '|' mirrors the split in LoadSettings, so a name or folder that itself
        // contains '|' comes back as two entries.
        xmlwriter.SetValue("MySlideshows", "sharenames", string.Join("|", sharenames));
        xmlwriter.SetValue("MySlideshows", "sharefolders", string.Join("|", sharefolders));
        // This is the drop-down's text, which is empty when neither viewer was selected.
        xmlwriter.SetValue("MySlideshows", "ViewSystem", cbViewSystem.Text);
        xmlwriter.SetValue("MySlideshows", "PowerPointViewerDirectory", txtViewerDirectory.Text);
      }
      Close();
    }
    #endregion
  }
}
