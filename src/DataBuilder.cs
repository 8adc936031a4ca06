/*
 * Hand-written protobuf-net serialization for four data classes (GameData, LevelData, Root and
 * SkinData) is plugged into the library as a TypeModel. GetKeyImpl turns a Type into its position
 * in knownTypes, and Serialize and Deserialize switch on that key to reach a typed Write or Read
 * overload. Root is the only nesting type: it writes its GameData, LevelData and SkinData children
 * as length-prefixed sub-items under fields 1, 2 and 3 and reads them back through the matching
 * Read overloads. Every Write omits zero ints and null strings or arrays. Every Read loops over
 * field headers, creates its target lazily, merges repeated fields into existing arrays and skips
 * unknown fields.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

/// <summary>
/// protobuf-net reaches this class only through the three overrides at the bottom; every other
/// member is a private static helper that those overrides call.
/// </summary>
public sealed class DataBuilder : TypeModel
{
    /// <summary>
    /// Holds no instance state, because the type table and all helpers are static.
    /// </summary>
    public DataBuilder()
    {

    }
    /// <summary>
    /// A type's index in this array is its model key: GameData 0, LevelData 1, Root 2, SkinData 3.
    /// The switch cases in Serialize and Deserialize use the same numbers, so reordering this array
    /// without changing them would send objects to the wrong Write or Read.
    /// </summary>
    private static readonly Type[] knownTypes = new Type[] { typeof(global::Data.GameData), typeof(global::Data.LevelData), typeof(global::Data.Root), typeof(global::Data.SkinData) };
    /// <summary>
    /// Writes only field 100 as a string. The exact-type check throws for a subclass instance,
    /// because this writer knows only the fields declared here.
    /// </summary>
    private static void Write(global::Data.GameData obj, ProtoWriter writer)
    {
        if (obj.GetType() != typeof(global::Data.GameData)) ThrowUnexpectedSubtype(typeof(global::Data.GameData), obj.GetType());
        string key = obj.key;
        // A null key writes nothing. An empty string is not null, so it is still written as a
        // zero-length field.
        if (key == default(string)) { } else
        {
            ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }
    }
    /// <summary>
    /// obj is null when a fresh instance is wanted, or an existing instance to merge into. The loop
    /// runs until ReadFieldHeader returns zero or less, which marks the end of the message or of
    /// the enclosing sub-item.
    /// </summary>
    private static global::Data.GameData Read(global::Data.GameData obj, ProtoReader reader)
    {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            if (field == 100)
            {
                // Creation is repeated in every branch so the instance exists whichever field
                // arrives first. NoteObject registers it with the reader as soon as it is built,
                // before any field is stored.
                if (obj == default(global::Data.GameData))
                {
                    global::Data.GameData created = new global::Data.GameData();
                    ProtoReader.NoteObject(created, reader);
                    obj = created;
                }
                string key = reader.ReadString();
                // A null string from the reader leaves any key already on a merged object
                // untouched.
                if (key != default(string))
                    obj.key = key;
            }
            else
            {
                // Unknown fields are skipped. The object is still created, so a message holding
                // only unknown fields still yields an instance.
                if (obj == default(global::Data.GameData))
                {
                    global::Data.GameData created = new global::Data.GameData();
                    ProtoReader.NoteObject(created, reader);
                    obj = created;
                }
                reader.SkipField();
            }
        }
        // A message with no fields at all also produces a new, registered instance, so this method
        // never returns null.
        if (obj == default(global::Data.GameData))
        {
            global::Data.GameData created = new global::Data.GameData();
            ProtoReader.NoteObject(created, reader);
            obj = created;
        }
        return obj;
    }
    /// <summary>
    /// Scalar fields 1 to 3 are written only when nonzero, so a zero never reaches the wire and
    /// reads back as the default. Fields 4 and 5 are written unpacked, with one header per element;
    /// for example timeToGet {30, 60} becomes two separate field-4 entries.
    /// </summary>
    private static void Write(global::Data.LevelData obj, ProtoWriter writer)
    {
        if (obj.GetType() != typeof(global::Data.LevelData)) ThrowUnexpectedSubtype(typeof(global::Data.LevelData), obj.GetType());
        int index = obj.index;
        if (index != default(int))
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(index, writer);
        }
        else { }
        int colorCount = obj.colorCount;
        if (colorCount != default(int))
        {
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
            ProtoWriter.WriteInt32(colorCount, writer);
        }
        else { }
        int emptyProbability = obj.emptyProbability;
        if (emptyProbability != default(int))
        {
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
            ProtoWriter.WriteInt32(emptyProbability, writer);
        }
        else { }
        int[] timeToGet = obj.timeToGet;
        // A null array and an empty array both write nothing, so after a round trip they cannot be
        // told apart.
        if (timeToGet == default(int[])) { }
        else
        {
            foreach (int time in timeToGet)
            {
                ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
                ProtoWriter.WriteInt32(time, writer);
            }
        }
        int[] tileInfo = obj.tileInfo;
        if (tileInfo == default(int[])) { }
        else
        {
            foreach (int tile in tileInfo)
            {
                ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
                ProtoWriter.WriteInt32(tile, writer);
            }
        }
        string key = obj.key;
        if (key == default(string)) { }
        else
        {
            ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }
    }
    /// <summary>
    /// Follows the same lazy-creation pattern as the GameData reader. Array fields 4 and 5 accept
    /// either packed or unpacked encoding.
    /// </summary>
    private static global::Data.LevelData Read(global::Data.LevelData obj, ProtoReader reader)
    {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            int number;
            if (field == 1)
            {
                if (obj == default(global::Data.LevelData))
                {
                    global::Data.LevelData created = new global::Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    obj = created;
                }
                number = reader.ReadInt32();
                // Each occurrence of a scalar field overwrites the one before, so if a field
                // repeats, its last value wins.
                obj.index = number;
            }
            else if (field == 2)
            {
                if (obj == default(global::Data.LevelData))
                {
                    global::Data.LevelData created = new global::Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    obj = created;
                }
                number = reader.ReadInt32();
                obj.colorCount = number;
            }
            else if (field == 3)
            {
                if (obj == default(global::Data.LevelData))
                {
                    global::Data.LevelData created = new global::Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    obj = created;
                }
                number = reader.ReadInt32();
                obj.emptyProbability = number;
            }
            else if (field == 4)
            {
                if (obj == default(global::Data.LevelData))
                {
                    global::Data.LevelData created = new global::Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    obj = created;
                }
                int[] oldValues = obj.timeToGet;
                List<int> values = new List<int>();
                // WireType.String here means a packed block: one length prefix followed by a run
                // of varints. The block is read until HasSubValue reports it is used up.
                if (reader.WireType == WireType.String)
                {
                    SubItemToken token = ProtoReader.StartSubItem(reader);
                    while (ProtoReader.HasSubValue(WireType.Variant, reader)) values.Add(reader.ReadInt32());
                    ProtoReader.EndSubItem(token, reader);
                }
                else
                {
                    // Unpacked form: the header of the first value has already been consumed.
                    // TryReadFieldHeader consumes the next header only if it carries the same
                    // field number, so a whole consecutive run is gathered in one pass.
                    number = reader.FieldNumber;
                    do values.Add(reader.ReadInt32()); while (reader.TryReadFieldHeader(number));
                }
                int[] existing = oldValues;
                // Values are appended to the existing array, not put in its place. For example, an
                // existing {5} plus a read {7, 9} gives {5, 7, 9}. This also joins runs of the
                // field that other fields split apart.
                int oldLength = existing == default(int[]) ? 0 : existing.Length;
                number = oldLength;
                int[] newValues = new int[oldLength + values.Count];
                // At this point number holds the old length and serves as the offset where the new
                // values start.
                if (number != 0) oldValues.CopyTo(newValues, 0);
                values.CopyTo(newValues, number);
                // After any field-4 entry, timeToGet is non-null, even when a packed block held no
                // values.
                if (newValues != default(int[])) obj.timeToGet = newValues;
            }
            else if (field == 5)
            {
                if (obj == default(global::Data.LevelData))
                {
                    global::Data.LevelData created = new global::Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    obj = created;
                }
                // Field 5 fills tileInfo with the same packed or unpacked handling and the same
                // append rule as field 4.
                int[] oldValues = obj.tileInfo;
                List<int> values = new List<int>();
                if (reader.WireType == WireType.String)
                {
                    SubItemToken token = ProtoReader.StartSubItem(reader);
                    while (ProtoReader.HasSubValue(WireType.Variant, reader)) values.Add(reader.ReadInt32());
                    ProtoReader.EndSubItem(token, reader);
                }
                else
                {
                    number = reader.FieldNumber;
                    do values.Add(reader.ReadInt32()); while (reader.TryReadFieldHeader(number));
                }
                int[] existing = oldValues;
                int oldLength = existing == default(int[]) ? 0 : existing.Length;
                number = oldLength;
                int[] newValues = new int[oldLength + values.Count];
                if (number != 0) oldValues.CopyTo(newValues, 0);
                values.CopyTo(newValues, number);
                if (newValues != default(int[])) obj.tileInfo = newValues;
            }
            else if (field == 100)
            {
                if (obj == default(global::Data.LevelData))
                {
                    global::Data.LevelData created = new global::Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    obj = created;
                }
                // As in GameData, a null string does not overwrite the key.
                string key = reader.ReadString();
                if (key != default(string))
                    obj.key = key;
            }
            else
            {
                if (obj == default(global::Data.LevelData))
                {
                    global::Data.LevelData created = new global::Data.LevelData();
                    ProtoReader.NoteObject(created, reader);
                    obj = created;
                }
                reader.SkipField();
            }
        }
        // A LevelData message with no fields still yields a registered instance.
        if (obj == default(global::Data.LevelData))
        {
            global::Data.LevelData created = new global::Data.LevelData();
            ProtoReader.NoteObject(created, reader);
            obj = created;
        }
        return obj;
    }
    /// <summary>
    /// Each child is framed by StartSubItem and EndSubItem, which length-prefix the bytes that the
    /// child's Write produces between them. Each token must go back to its own EndSubItem, so the
    /// three calls stay in this order.
    /// </summary>
    private static void Write(global::Data.Root obj, ProtoWriter writer)
    {
        if (obj.GetType() != typeof(global::Data.Root)) ThrowUnexpectedSubtype(typeof(global::Data.Root), obj.GetType());
        global::Data.GameData gameData = obj.gameData;
        if (gameData == default(global::Data.GameData)) { }
        else
        {
            ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
            SubItemToken token = ProtoWriter.StartSubItem(gameData, writer);
            Write(gameData, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
        global::Data.LevelData[] levelData = obj.levelData;
        if (levelData == default(global::Data.LevelData[])) { }
        else
        {
            foreach (global::Data.LevelData level in levelData)
            {
                // Null array elements are skipped, so a round trip shortens the array: {a, null,
                // b} reads back as {a, b}.
                if (level == default(global::Data.LevelData)) { }
                else
                {
                    ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(level, writer);
                    Write(level, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
        global::Data.SkinData[] skinData = obj.skinData;
        if (skinData == default(global::Data.SkinData[])) { }
        else
        {
            foreach (global::Data.SkinData skin in skinData)
            {
                if (skin == default(global::Data.SkinData)) { }
                else
                {
                    ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(skin, writer);
                    Write(skin, writer);
                    ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
    }
    /// <summary>
    /// Field 1 merges into a single child object, while fields 2 and 3 append new elements to
    /// arrays. Unknown fields are skipped the same way as in the other readers.
    /// </summary>
    private static global::Data.Root Read(global::Data.Root obj, ProtoReader reader)
    {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            SubItemToken token;
            global::Data.GameData gameData;
            if (field == 1)
            {
                if (obj == default(global::Data.Root))
                {
                    global::Data.Root created = new global::Data.Root();
                    ProtoReader.NoteObject(created, reader);
                    obj = created;
                }
                // The current gameData is passed in, so a repeated field 1 merges into the same
                // object instead of replacing it. The GameData reader never returns null, so the
                // assignment below always runs.
                global::Data.GameData current = obj.gameData;
                token = ProtoReader.StartSubItem(reader);
                global::Data.GameData result = Read(current, reader);
                ProtoReader.EndSubItem(token, reader);
                gameData = result;
                if (gameData != default(global::Data.GameData))
                    obj.gameData = gameData;
            }
            else if (field == 2)
            {
                if (obj == default(global::Data.Root))
                {
                    global::Data.Root created = new global::Data.Root();
                    ProtoReader.NoteObject(created, reader);
                    obj = created;
                }
                global::Data.LevelData[] oldLevels = obj.levelData;
                List<global::Data.LevelData> levels = new List<global::Data.LevelData>();
                // field is reused to hold this field number for TryReadFieldHeader. This is
                // harmless because the loop condition assigns field again before it is next
                // tested.
                field = reader.FieldNumber;
                do
                {
                    List<global::Data.LevelData> list = levels;
                    token = ProtoReader.StartSubItem(reader);
                    // Each element is read into a new object (null is passed), so, unlike
                    // gameData, array elements are never merged; they are only appended.
                    global::Data.LevelData level = Read((global::Data.LevelData)null, reader);
                    ProtoReader.EndSubItem(token, reader);
                    list.Add(level);
                }
                while (reader.TryReadFieldHeader(field));
                global::Data.LevelData[] existing = oldLevels;
                // The append arithmetic matches the int arrays: two existing levels plus three
                // read gives five, with the old ones first.
                int oldLength = existing == default(global::Data.LevelData[]) ? 0 : existing.Length;
                field = oldLength;
                global::Data.LevelData[] newLevels = new global::Data.LevelData[oldLength + levels.Count];
                if (field != 0) oldLevels.CopyTo(newLevels, 0);
                levels.CopyTo(newLevels, field);
                if (newLevels != default(global::Data.LevelData[])) obj.levelData = newLevels;
            }
            else if (field == 3)
            {
                if (obj == default(global::Data.Root))
                {
                    global::Data.Root created = new global::Data.Root();
                    ProtoReader.NoteObject(created, reader);
                    obj = created;
                }
                global::Data.SkinData[] oldSkins = obj.skinData;
                List<global::Data.SkinData> skins = new List<global::Data.SkinData>();
                // Field 3 gathers SkinData children the same way field 2 gathers levels, appending
                // them after any existing skins.
                field = reader.FieldNumber;
                do
                {
                    List<global::Data.SkinData> list = skins;
                    token = ProtoReader.StartSubItem(reader);
                    global::Data.SkinData skin = Read((global::Data.SkinData)null, reader);
                    ProtoReader.EndSubItem(token, reader);
                    list.Add(skin);
                }
                while (reader.TryReadFieldHeader(field));
                global::Data.SkinData[] existing = oldSkins;
                int oldLength = existing == default(global::Data.SkinData[]) ? 0 : existing.Length;
                field = oldLength;
                global::Data.SkinData[] newSkins = new global::Data.SkinData[oldLength + skins.Count];
                if (field != 0) oldSkins.CopyTo(newSkins, 0);
                skins.CopyTo(newSkins, field);
                if (newSkins != default(global::Data.SkinData[])) obj.skinData = newSkins;
            }
            else
            {
                if (obj == default(global::Data.Root))
                {
                    global::Data.Root created = new global::Data.Root();
                    ProtoReader.NoteObject(created, reader);
                    obj = created;
                }
                reader.SkipField();
            }
        }
        if (obj == default(global::Data.Root))
        {
            global::Data.Root created = new global::Data.Root();
            ProtoReader.NoteObject(created, reader);
            obj = created;
        }
        return obj;
    }
    /// <summary>
    /// Int fields 1, 3, 5 and 6 are written only when nonzero. String fields 2, 4 and 100 are
    /// written only when non-null.
    /// </summary>
    private static void Write(global::Data.SkinData obj, ProtoWriter writer)
    {
        if (obj.GetType() != typeof(global::Data.SkinData)) ThrowUnexpectedSubtype(typeof(global::Data.SkinData), obj.GetType());
        int index = obj.index;
        if (index != default(int))
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            ProtoWriter.WriteInt32(index, writer);
        }
        else { }
        string name = obj.name;
        if (name == default(string)) { }
        else
        {
            ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
            ProtoWriter.WriteString(name, writer);
        }
        int cost = obj.cost;
        if (cost != default(int))
        {
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
            ProtoWriter.WriteInt32(cost, writer);
        }
        else { }
        string sound = obj.sound;
        if (sound == default(string)) { }
        else
        {
            ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
            ProtoWriter.WriteString(sound, writer);
        }
        int blind = obj.blind;
        if (blind != default(int))
        {
            ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
            ProtoWriter.WriteInt32(blind, writer);
        }
        else { }
        int order = obj.order;
        if (order != default(int))
        {
            ProtoWriter.WriteFieldHeader(6, WireType.Variant, writer);
            ProtoWriter.WriteInt32(order, writer);
        }
        else { }
        string key = obj.key;
        if (key == default(string)) { }
        else
        {
            ProtoWriter.WriteFieldHeader(100, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }
    }
    /// <summary>
    /// Follows the same pattern as the other readers: lazy creation with NoteObject, last value
    /// wins for ints, null strings are ignored, and unknown fields are skipped.
    /// </summary>
    private static global::Data.SkinData Read(global::Data.SkinData obj, ProtoReader reader)
    {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            int number;
            if (field == 1)
            {
                if (obj == default(global::Data.SkinData))
                {
                    global::Data.SkinData created = new global::Data.SkinData();
                    ProtoReader.NoteObject(created, reader);
                    obj = created;
                }
                number = reader.ReadInt32();
                obj.index = number;
            }
            else if (field == 2)
            {
                if (obj == default(global::Data.SkinData))
                {
                    global::Data.SkinData created = new global::Data.SkinData();
                    ProtoReader.NoteObject(created, reader);
                    obj = created;
                }
                string text = reader.ReadString();
                if (text != default(string))
                    obj.name = text;
            }
            else if (field == 3)
            {
                if (obj == default(global::Data.SkinData))
                {
                    global::Data.SkinData created = new global::Data.SkinData();
                    ProtoReader.NoteObject(created, reader);
                    obj = created;
                }
                number = reader.ReadInt32();
                obj.cost = number;
            }
            else if (field == 4)
            {
                if (obj == default(global::Data.SkinData))
                {
                    global::Data.SkinData created = new global::Data.SkinData();
                    ProtoReader.NoteObject(created, reader);
                    obj = created;
                }
                string text = reader.ReadString();
                if (text != default(string))
                    obj.sound = text;
            }
            else if (field == 5)
            {
                if (obj == default(global::Data.SkinData))
                {
                    global::Data.SkinData created = new global::Data.SkinData();
                    ProtoReader.NoteObject(created, reader);
                    obj = created;
                }
                number = reader.ReadInt32();
                obj.blind = number;
            }
            else if (field == 6)
            {
                if (obj == default(global::Data.SkinData))
                {
                    global::Data.SkinData created = new global::Data.SkinData();
                    ProtoReader.NoteObject(created, reader);
                    obj = created;
                }
                number = reader.ReadInt32();
                obj.order = number;
            }
            else if (field == 100)
            {
                if (obj == default(global::Data.SkinData))
                {
                    global::Data.SkinData created = new global::Data.SkinData();
                    ProtoReader.NoteObject(created, reader);
                    obj = created;
                }
                string text = reader.ReadString();
                if (text != default(string))
                    obj.key = text;
            }
            else
            {
                if (obj == default(global::Data.SkinData))
                {
                    global::Data.SkinData created = new global::Data.SkinData();
                    ProtoReader.NoteObject(created, reader);
                    obj = created;
                }
                reader.SkipField();
            }
        }
        if (obj == default(global::Data.SkinData))
        {
            global::Data.SkinData created = new global::Data.SkinData();
            ProtoReader.NoteObject(created, reader);
            obj = created;
        }
        return obj;
    }
    /// <summary>
    /// Returns the type's position in knownTypes, or -1 for any type not listed. A subclass is not
    /// listed, because Type equality is exact.
    /// </summary>
    protected override int GetKeyImpl(Type key)
    {
        return Array.IndexOf(knownTypes, key);
    }
    /// <summary>
    /// key comes from GetKeyImpl, so each cast matches the type at that index. A key outside 0 to 3
    /// writes nothing.
    /// </summary>
    protected override void Serialize(int key, object value, ProtoWriter writer)
    {
        switch (key)
        {
            case 0:
                Write((global::Data.GameData)value, writer);
                break;
            case 1:
                Write((global::Data.LevelData)value, writer);
                break;
            case 2:
                Write((global::Data.Root)value, writer);
                break;
            case 3:
                Write((global::Data.SkinData)value, writer);
                break;
        }
    }
    /// <summary>
    /// value is either null or an existing object that the Read overload merges into, and the
    /// result of that Read is returned. A key outside 0 to 3 returns null.
    /// </summary>
    protected override object Deserialize(int key, object value, ProtoReader reader)
    {
        switch (key)
        {
            case 0:
                return Read((global::Data.GameData)value, reader);
            case 1:
                return Read((global::Data.LevelData)value, reader);
            case 2:
                return Read((global::Data.Root)value, reader);
            case 3:
                return Read((global::Data.SkinData)value, reader);
        }
        return null;
    }
}
