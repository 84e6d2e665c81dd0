// Maker of the local patch server's folder, a stand-in for the maker's publishing tools. From a
// content folder (patch/, game/ with unity/, source/<package>/, god_del.txt) it writes the
// folder that `python3 -m http.server` serves: god_crc_p.txt, god_del.txt and god_crc_s.txtZ at
// its root, every listed file under Data/<dir>/<file>. Tables named *.csv are LZSS-compressed to
// *.csvZ and each source folder is zipped; sizes and CRC32s are measured, and the lists are
// written with DoPatch's own CRCTxtTool and LZSS.
// Run with MONO_IOMAP=all: mono ContentMaker.exe <content folder> <served folder>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using DoPatch.Data;
using DoPatch.Tables;
using DoPatch.Tools;

static class ContentMaker
{
    static string data;

    static void Main(string[] args)
    {
        string content = Path.GetFullPath(args[0]);
        string served = Path.GetFullPath(args[1]);
        data = Path.Combine(served, "Data");
        Directory.CreateDirectory(data);

        var game = new Dictionary<string, Dictionary<string, CRCData>>();
        foreach (string file in Directory.GetFiles(Path.Combine(content, "game"), "*", SearchOption.AllDirectories))
        {
            string rel = Path.GetDirectoryName(file).Substring(Path.Combine(content, "game").Length).Trim('/');
            Add(game, rel == "" ? "" : "\\" + rel.Replace('/', '\\'), file);
        }

        var source = new Dictionary<string, Dictionary<string, CRCData>>();
        foreach (string folder in Directory.GetDirectories(Path.Combine(content, "source")))
        {
            string zip = Path.Combine(served, Path.GetFileName(folder) + ".zip");
            using (var package = new Ionic.Zip.ZipFile())
            {
                package.AddDirectory(folder, Path.GetFileName(folder));
                package.Save(zip);
            }
            Add(source, "", zip, true);
        }

        Environment.CurrentDirectory = served;
        CRCTxtTool.CreateCRCFile(game, CRCTable.CRCTableType.ServerLzssCRCTable, ".\\");
        CRCTxtTool.CreateCRCFile(source, CRCTable.CRCTableType.ServerLzssCRCTable_Source, ".\\");

        var patch = new Dictionary<string, Dictionary<string, CRCData>>();
        foreach (string file in Directory.GetFiles(Path.Combine(content, "patch")))
        {
            if (file.EndsWith(".csv"))
            {
                string compressed = Path.Combine(served, Path.GetFileName(file) + "Z");
                LZSS.Instance.EncodeFile(file, compressed);
                Add(patch, "", compressed, true);
            }
            else
            {
                Add(patch, "", file);
            }
        }
        Add(patch, "", Path.Combine(served, "god_crc.txtZ"), true);
        CRCTxtTool.CreateCRCFile(patch, CRCTable.CRCTableType.ServerCRCTable_Patch, ".\\");
        File.Copy(Path.Combine(content, "god_del.txt"), Path.Combine(served, "god_del.txt"), true);
        if (Directory.Exists(Path.Combine(content, "web")))
        {
            foreach (string file in Directory.GetFiles(Path.Combine(content, "web")))
            {
                Directory.CreateDirectory(Path.Combine(served, "web"));
                File.Copy(file, Path.Combine(served, "web", Path.GetFileName(file)), true);
            }
        }
    }

    /// <summary>Copies (or, with move, moves) file to Data/dir and lists it with its size and CRC32.</summary>
    static void Add(Dictionary<string, Dictionary<string, CRCData>> list, string dir, string file, bool move = false)
    {
        string name = Path.GetFileName(file);
        string target = Path.Combine(data, dir.Replace('\\', '/').TrimStart('/'), name);
        Directory.CreateDirectory(Path.GetDirectoryName(target));
        File.Copy(file, target, true);
        byte[] bytes = File.ReadAllBytes(target);
        string date = File.GetLastWriteTime(target).ToString("ddd MMM dd HH:mm:ss yyyy", CultureInfo.CreateSpecificCulture("en-US"));
        if (!list.ContainsKey(dir))
        {
            list.Add(dir, new Dictionary<string, CRCData>());
        }
        list[dir][name] = new CRCData(dir, name, bytes.Length, CRC32Checker.CalCRC(bytes, bytes.Length, 0), date);
        if (move)
        {
            File.Delete(file);
        }
    }
}
