/*
 * Base class with empty virtual hooks that each menu overrides.
 */
using UnityEngine;

public class UIMenu : MonoBehaviour 
{
	public virtual void Init() {}
	public virtual void Awake() {}
	public virtual void Start() {}
	public virtual void Update() {}
	public virtual void Popup(bool on) {}
}
