/*
    A thin wrapper for serialized reading.
*/
using UnityEngine;

/// <summary>
/// Immutable holder pairing a package and level number with the serialized level string, set once
/// in the constructor.
/// </summary>
public class Level {
    
    public Level(int package, int number, string serializade) {
        this.Package = package;
        this.Number = number;
        this.Serializade = serializade;
    }

    public int Package { get; private set; }
    public int Number { get; private set; }
    public string Serializade { get; private set; }

}
