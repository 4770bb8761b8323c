/*
 * The icon for one deduction on the deduction map, placed on its DeductionMapDeductionPoint. Setup
 * starts it unveiled if the deduction is already deduced. Otherwise the unveil runs through calls
 * to MarkUnveilStarted, ChangeToScrenShot and MarkUnveilComplete, which raise the events and
 * switch the sprite.
 */
using System;
using UnityEngine;

namespace CrimeLab.Investigation.ClueMatcher
{
	/// <summary>
	/// A deduction's icon on the deduction map: locked until the deduction is unveiled, then showing its screenshot.
	/// </summary>
	public class DeductionMapDeductionIcon : MonoBehaviour
	{
		[SerializeField]
		private string m_lockedSpriteName;

		public event Action UnveilStarted;

		public event Action Unveiled;

		public event Action Clicked;

		public Deduction Deduction { get; private set; }

		public bool IsUnveiled { get; private set; }

		public bool IsLocked
		{
			get { return !IsUnveiled; }
		}

		public void Setup(DeductionMapDeductionPoint point)
		{
			Deduction = point.Deduction;
			name = string.Format("DeductionMapDeductionIcon for \"{0}\"", Deduction.name);
			transform.parent = point.transform;
			transform.localPosition = Vector3.zero;
			transform.localScale = Vector3.one;

			IsUnveiled = Deduction.IsDeduced;
			// An already deduced deduction shows its screenshot at once; any other shows the
			// locked sprite until ChangeToScrenShot is called.
			GetComponent<UISprite>().spriteName = IsUnveiled ? Deduction.ScreenshotSpriteName : m_lockedSpriteName;

			UIEventListener.Get(gameObject).onClick += go =>
			{
				if (Clicked != null)
				{
					Clicked();
				}
			};
		}

		public void MarkUnveilStarted()
		{
			if (UnveilStarted != null)
			{
				UnveilStarted();
			}
		}

		public void ChangeToScrenShot()
		{
			GetComponent<UISprite>().spriteName = Deduction.ScreenshotSpriteName;
		}

		public void MarkUnveilComplete()
		{
			// IsUnveiled is set before Unveiled fires, so handlers already see IsLocked as false.
			IsUnveiled = true;
			if (Unveiled != null)
			{
				Unveiled();
			}
		}
	}
}
