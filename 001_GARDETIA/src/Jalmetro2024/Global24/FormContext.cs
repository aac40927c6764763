/*
 * Holds two string-keyed item lookups, which the constructor fills by calling Reset.
 */
using System.Collections.Generic;
using GARDETIA.Classes;

namespace GARDETIA.Jalmetro2024.Global24;

public class FormContext
{
    public Dictionary<string, ItemsTypes24> ItemIdType { get; private set; }
    public Dictionary<string, Items> ItemIds { get; private set; }
        
    public FormContext() => Reset();

    public void Reset()
    {
        // Replaces rather than clears, so references taken earlier keep the old contents; each map
        // starts with one default entry.
        ItemIdType = new Dictionary<string, ItemsTypes24> { { "", new ItemsTypes24() } };
        ItemIds = new Dictionary<string, Items> { { "", new Items() } };
    }
}
