/*
 * Base for custom UI layouts that keeps alignment, spacing and padding. Enabling, the layout-group
 * calls and post-layout canvas rebuilds all go through RefreshLayout. With autoResize on,
 * RefreshLayout first resizes to the subclass's preferred size; otherwise it only repositions.
 * Subclasses supply SizeThatFits and override UpdateLayout to place the children.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Serialization;
using System;

[ExecuteInEditMode()]
[RequireComponent(typeof(RectTransform))]
public abstract class FlowLayout : UIBehaviour, ILayoutGroup, ICanvasElement
{
	[Serializable]
	public struct Padding
	{
		public float left, right, top, bottom;
	}

	public enum AlignmentType
	{
		TopLeft,
		TopCenter,
		TopRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		BottomLeft,
		BottomCenter,
		BottomRight
	}

	/// <summary>
	/// Changing alignment lays out again at once, without resizing even when autoResize is on.
	/// </summary>
	public AlignmentType alignment
	{
		get{ return m_alignment; }
		set {
			m_alignment = value;
			UpdateLayout();
		}
	}

	/// <summary>
	/// FormerlySerializedAs lets values saved under the field name alignment load into this field.
	/// </summary>
	[SerializeField]
	[FormerlySerializedAs("alignment")]
	AlignmentType m_alignment = AlignmentType.MiddleCenter;

	public bool autoResize;

	public float spacing;
	public Padding padding;

	/// <summary>
	/// Each of these six checks picks one column or row of the three-by-three alignment grid, so
	/// exactly one horizontal check and one vertical check are true.
	/// </summary>
	protected bool isLeft
	{
		get{ return alignment == AlignmentType.TopLeft || alignment == AlignmentType.MiddleLeft || alignment == AlignmentType.BottomLeft; }
	}

	protected bool isCenter
	{
		get{ return alignment == AlignmentType.TopCenter || alignment == AlignmentType.MiddleCenter || alignment == AlignmentType.BottomCenter; }
	}

	protected bool isRight
	{
		get{ return alignment == AlignmentType.TopRight || alignment == AlignmentType.MiddleRight || alignment == AlignmentType.BottomRight; }
	}

	protected bool isTop
	{
		get{ return alignment == AlignmentType.TopLeft || alignment == AlignmentType.TopCenter || alignment == AlignmentType.TopRight; }
	}

	protected bool isMiddle
	{
		get{ return alignment == AlignmentType.MiddleLeft || alignment == AlignmentType.MiddleCenter || alignment == AlignmentType.MiddleRight; }
	}

	protected bool isBottom
	{
		get{ return alignment == AlignmentType.BottomLeft || alignment == AlignmentType.BottomCenter || alignment == AlignmentType.BottomRight; }
	}

	#region MonoBehaviour

	protected override void Start ()
	{
		base.Start ();
		UpdateLayout ();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		RefreshLayout();
	}

	#endregion

	#region ILayoutGroup

	public void SetLayoutHorizontal()
	{
		RefreshLayout();
	}

	public void SetLayoutVertical()
	{
		RefreshLayout();
	}

	#endregion



	public abstract Vector2 SizeThatFits();
	/// <summary>
	/// Writes the fitted size straight to sizeDelta, so with stretched anchors it acts as an offset
	/// rather than the full size.
	/// </summary>
	public void SizeToFit()
	{
		Vector2 newSize = SizeThatFits();
		((RectTransform)transform).sizeDelta = newSize;
		UpdateLayout();
	}

	public void LayoutSubviews()
	{
		RefreshLayout();
	}

	// layout timing
	public void GraphicUpdateComplete() {}
	public void LayoutComplete() {}

	void RefreshLayout()
	{
		if (autoResize)
		{
			SizeToFit();
		}
		else
		{
			UpdateLayout();
		}
	}

	#region ICanvasElement Interface

	Transform ICanvasElement.transform
	{
		get{ return this.transform; } 
	}
	bool ICanvasElement.IsDestroyed()
	{
		return base.IsDestroyed ();
	}

	#endregion
	public virtual void Rebuild (CanvasUpdate executing)
	{
		// Only the post-layout stage triggers a refresh; other canvas update stages are ignored.
		if (executing != CanvasUpdate.PostLayout)
		{
			return;
		}

		RefreshLayout();
	}




	#region Virtual Methods
	protected virtual void UpdateLayout()
	{
		
	}
	#endregion
}
