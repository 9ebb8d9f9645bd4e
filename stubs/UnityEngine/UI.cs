// Part of the plain stand-in of the Unity engine (see UnityEngine.cs): the UI toggle.
namespace UnityEngine.UI;

public class Toggle : Behaviour {
    public bool isOn;
}
