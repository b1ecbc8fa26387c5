/*
 * Keeps a save file as named byte sections. The constructor reads every section into memory; Seek
 * picks one section and gives it either a fresh writer or a reader over its stored bytes. Flush
 * stores the written bytes under that name and rewrites the whole file with all sections. Values
 * must be read in the order they were written, and reads past a section's end give defaults, so a
 * save that lacks later values still loads.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The save file, kept in named sections. Seek a section to write it (Flush stores it and writes the
/// file) or to read it; a section or value that is not there reads as the default.
/// </summary>
public class BinaryStorage
{
    private readonly string path;
    /// <summary>
    /// Holds every section read from disk, so Flush also writes back sections that were not touched
    /// in this session.
    /// </summary>
    private readonly Dictionary<string, byte[]> sections = new Dictionary<string, byte[]>();
    private string section;
    private BinaryWriter writer;
    /// <summary>
    /// After Seek at most one of writer and reader is set; a read-mode Seek on a missing section
    /// leaves both null.
    /// </summary>
    private BinaryReader reader;

    public BinaryStorage(string path)
    {
        this.path = path;
        // With no file, sections stay empty and every read gives its default.
        if (!File.Exists(path))
        {
            return;
        }
        using (BinaryReader file = new BinaryReader(File.OpenRead(path)))
        {
            // File layout: section count, then for each section its name, its byte length and its
            // bytes.
            int count = file.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string name = file.ReadString();
                sections[name] = file.ReadBytes(file.ReadInt32());
            }
        }
    }

    public void Seek(string section, bool write = false)
    {
        this.section = section;
        byte[] data;
        // A write Seek starts an empty stream, so the section is replaced entirely, and only once
        // Flush runs.
        writer = write ? new BinaryWriter(new MemoryStream()) : null;
        reader = !write && sections.TryGetValue(section, out data) ? new BinaryReader(new MemoryStream(data)) : null;
    }

    /// <summary>
    /// Null is written as an empty string, so it reads back as "".
    /// </summary>
    public void Write(string value) { writer.Write(value ?? string.Empty); }
    public void Write(int value) { writer.Write(value); }
    public void Write(bool value) { writer.Write(value); }
    public void Write(float value) { writer.Write(value); }

    public string ReadString(string defaultValue = "") { return Read(r => r.ReadString(), defaultValue); }
    public int ReadInt(int defaultValue = 0) { return Read(r => r.ReadInt32(), defaultValue); }
    public bool ReadBool(bool defaultValue = false) { return Read(r => r.ReadBoolean(), defaultValue); }
    public float ReadFloat(float defaultValue = 0f) { return Read(r => r.ReadSingle(), defaultValue); }

    private T Read<T>(Func<BinaryReader, T> read, T defaultValue)
    {
        // For a section holding one int, the first ReadInt returns it and a second returns the
        // default 0.
        if (reader == null || reader.BaseStream.Position >= reader.BaseStream.Length)
        {
            return defaultValue;
        }
        return read(reader);
    }

    /// <summary>
    /// Stores the section being written and writes the whole file.
    /// </summary>
    public void Flush()
    {
        // Flush needs a preceding write Seek, since it casts the writer's stream to MemoryStream.
        sections[section] = ((MemoryStream)writer.BaseStream).ToArray();
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // File.Create overwrites the old file, and the sections are written in the dictionary's
        // enumeration order.
        using (BinaryWriter file = new BinaryWriter(File.Create(path)))
        {
            file.Write(sections.Count);
            foreach (KeyValuePair<string, byte[]> p in sections)
            {
                file.Write(p.Key);
                file.Write(p.Value.Length);
                file.Write(p.Value);
            }
        }
    }
}
