// Stand-in for 2D Toolkit: sprites, sliced sprites, text meshes, the camera extents and the UI items
// (buttons and toggles) that send their click message to a target object.
using System;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = new Color(1, 1, 1, 1);
	public Vector3 scale { get; set; } = Vector3.one;
	public string spriteName;
	public void SetSprite(string name) { spriteName = name; }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions { get; set; }
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = new Color(1, 1, 1, 1);
	public Vector3 scale { get; set; } = Vector3.one;
}

public class tk2dCamera : MonoBehaviour
{
	public Rect ScreenExtents = new Rect(0, 0, 9, 16);
}

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnDown, OnUp, OnRelease, OnClick;
	/// <summary>The object that receives the click message, and the method it is sent to.</summary>
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName = "OnClick";

	bool Hittable()
	{
		BoxCollider col = GetComponent<BoxCollider>();
		return col == null || col.enabled;
	}

	/// <summary>A press and release over the item; an item whose collider is off cannot be hit.</summary>
	public bool Press()
	{
		return Down() && Up();
	}

	public bool Down()
	{
		if (!Hittable()) return false;
		if (OnDown != null) OnDown();
		return true;
	}

	/// <summary>The release over the item: up, release, then the click and its message.</summary>
	public bool Up()
	{
		if (!Hittable()) return false;
		if (OnUp != null) OnUp();
		if (OnRelease != null) OnRelease();
		if (OnClick != null) OnClick();
		if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnClickMethodName))
			sendMessageTarget.SendMessage(SendMessageOnClickMethodName, this);
		return true;
	}
}

public class tk2dUIBaseItemControl : MonoBehaviour
{
	public tk2dUIItem uiItem;
}

/// <summary>Flips IsOn on a click, then sends its message to its target.</summary>
public class tk2dUIToggleButton : tk2dUIBaseItemControl
{
	public bool IsOn;
	public GameObject sendMessageTarget;
	public string SendMessageOnToggleMethodName;

	void OnEnable() { if (uiItem) uiItem.OnClick += Toggle; }
	void OnDisable() { if (uiItem) uiItem.OnClick -= Toggle; }

	void Toggle()
	{
		IsOn = !IsOn;
		if (sendMessageTarget != null) sendMessageTarget.SendMessage(SendMessageOnToggleMethodName, this);
	}
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public float VisibleAreaLength, ContentLength;
}

public class tk2dUIScrollPage : MonoBehaviour { }
