// Stand-in for DSOFile, the Windows COM library that reads an Office document's summary:
// the members that MySlideShowInfo calls. It really reads the property set in the stream
// "\u0005SummaryInformation" of the compound file, which OpenMcdf opens.
using System;
using System.IO;
using System.Text;
using OpenMcdf;

namespace DSOFile
{
  public enum dsoFileOpenOptions
  {
    dsoOptionUseMBCStringsForNewSets
  }

  public class SummaryProperties
  {
    public string Title;
    public string Author;
    public string Comments;
    public DateTime DateCreated;
  }

  public class OleDocumentProperties
  {
    public SummaryProperties SummaryProperties;

    public void Open(string sDocFileName, bool ReadOnly, dsoFileOpenOptions Options)
    {
      using (RootStorage root = RootStorage.OpenRead(sDocFileName))
      using (BinaryReader reader = new BinaryReader(root.OpenStream("\u0005SummaryInformation")))
      {
        // A 48-byte header whose last 4 bytes give the section's offset; then the section's
        // size, its property count and (id, offset) pairs, the offsets from the section's start.
        reader.BaseStream.Position = 44;
        long section = reader.ReadUInt32();
        reader.BaseStream.Position = section + 4;
        int count = reader.ReadInt32();
        long[] offsets = new long[13];
        for (int i = 0; i < count; i++)
        {
          uint id = reader.ReadUInt32();
          uint offset = reader.ReadUInt32();
          if (id < offsets.Length) offsets[id] = section + offset;
        }
        Encoding encoding = Encoding.Default;
        if (offsets[1] != 0)
        {
          reader.BaseStream.Position = offsets[1] + 4;
          encoding = Encoding.GetEncoding(reader.ReadUInt16());
        }
        SummaryProperties = new SummaryProperties();
        SummaryProperties.Title = ReadString(reader, offsets[2], encoding);
        SummaryProperties.Author = ReadString(reader, offsets[4], encoding);
        SummaryProperties.Comments = ReadString(reader, offsets[6], encoding);
        if (offsets[12] != 0)
        {
          reader.BaseStream.Position = offsets[12] + 4;
          SummaryProperties.DateCreated = DateTime.FromFileTime(reader.ReadInt64());
        }
      }
    }
    // A VT_LPSTR: its type, a byte count, then the bytes in the set's code page.
    static string ReadString(BinaryReader reader, long offset, Encoding encoding)
    {
      if (offset == 0) return "";
      reader.BaseStream.Position = offset + 4;
      return encoding.GetString(reader.ReadBytes(reader.ReadInt32())).TrimEnd('\0');
    }
    public void Close(bool SaveBeforeClose)
    {
      SummaryProperties = null;
    }
  }

  public class OleDocumentPropertiesClass : OleDocumentProperties
  {
  }
}
