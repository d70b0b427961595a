/*
 * Unity component with no fields or behavior beyond an empty constructor.
 */
using UnityEngine;

public class InteractoTest : MonoBehaviour {

	public InteractoTest()
	{
	}
}
