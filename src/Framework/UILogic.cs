/*
 * Base for a UIView's behaviour; the view links itself through SetParentUIView before calling
 * InitUI.
 */
using UnityEngine;

namespace Framework
{
	public abstract class UILogic
	{
		protected UIView parentUIView;

		public abstract void InitUI();

		public abstract void Show();

		public abstract void Hide();

		public virtual void SetParentUIView(UIView parentUIView)
		{
			this.parentUIView = parentUIView;
		}
	}
}
