/*
 * Subclass of GUINonDeleteArea that adds no members of its own.
 */
using UnityEngine;

public class HUDMainParameter : GUINonDeleteArea {

}
