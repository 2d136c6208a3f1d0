using System.Collections;

/// <summary>
/// An object that reads and writes its state as a Hashtable, the form the level data keeps.
/// </summary>
public interface IHashtableSerializer
{
    Hashtable Serialization { get; set; }
}
