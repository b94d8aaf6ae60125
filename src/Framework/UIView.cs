/*
 * Base view for the UI manager: Init builds the UILogic from GetUILogic, links it back and
 * initialises it, and Show and Hide forward to it, so Init must run before either.
 */
using Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using Sirenix.OdinInspector;

namespace Framework
{
	public abstract class UIView : SerializedMonoBehaviour
	{
		[HideInInspector]
		public Transform UIRoot;
		public UILogic UILogic { get; private set; }

		public virtual void Init()
		{
			UILogic = GetUILogic();
			UILogic.SetParentUIView(this);
			UILogic.InitUI();
		}

		public virtual void Show()
		{
			UILogic.Show();
		}

		public virtual void Hide()
		{
			UILogic.Hide();
		}

		protected abstract UILogic GetUILogic();

		public abstract bool IsAutoAdjustSafeArea();
	}
}
