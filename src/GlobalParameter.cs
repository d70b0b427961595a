/*
 * A named setting whose value is always stored as a float, together with a Type tag.
 */
using UnityEngine;

public class GlobalParameter {

    public enum Type {
		Integer,
		Bool,
		Float
	}

    public string title;
    public float value;
    public Type type;
}
