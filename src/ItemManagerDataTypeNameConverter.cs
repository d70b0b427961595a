using System;
using System.Reflection;
using Polenter.Serialization.Advanced;

/// <summary>
/// Names the types in the item database file. The game's own types are written by their full
/// name alone ("Gear", "Consumable+Change"), so the file does not depend on the name of the
/// assembly; other types keep "Namespace.Type, Assembly". On reading, a name that carries an
/// assembly (an old file's "Gear, Assembly-CSharp") is first looked up by its bare name among the
/// game's types.
/// </summary>
public class ItemManagerDataTypeNameConverter : ITypeNameConverter
{
    static readonly Assembly gameAssembly = typeof(ItemManagerData).Assembly;

    public string ConvertToTypeName(Type type)
    {
        if (type.Assembly == gameAssembly)
        {
            return type.FullName;
        }
        return type.FullName + ", " + type.Assembly.GetName().Name;
    }

    /// <summary>
    /// Null when no type has that name.
    /// </summary>
    public Type ConvertToType(string typeName)
    {
        if (string.IsNullOrEmpty(typeName))
        {
            return null;
        }
        string bareName = typeName;
        int comma = typeName.IndexOf(',');
        if (comma > 0 && typeName.IndexOf('[') < 0)
        {
            bareName = typeName.Substring(0, comma).Trim();
        }
        Type type = gameAssembly.GetType(bareName, false);
        if (type != null)
        {
            return type;
        }
        return Type.GetType(typeName, false);
    }
}
