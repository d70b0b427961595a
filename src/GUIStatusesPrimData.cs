/*
 * Scroll item payload carrying only the parameter type a row shows.
 */
using UnityEngine;

public class GUIStatusesPrimData : IScrollData {

	public BaseParameter.Type type;

}
