/*
 * Holds a package number and a list of its levels, which starts empty.
 */
using System.Collections.Generic;

public class Package {

    public Package(int number) {
        this.Number = number;
        this.Levels = new List<Level>();
    }

    public int Number { get; private set; }
    public IList<Level> Levels { get; private set; }
}
