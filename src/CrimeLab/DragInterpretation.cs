using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// A linear input read from a Dragger: a touch starts the input period, the release ends it, and each drag sends Interpret(drag).
	/// </summary>
	public abstract class DragInterpretation : LinearInput
	{
		[SerializeField]
		private Dragger m_dragger;

		protected abstract float Interpret(Dragger.Drag drag);

		protected bool BlockCamera(bool should)
		{
			return m_dragger.BlockCamera(should);
		}

		public override void Connect()
		{
			m_dragger.Connect();
			m_dragger.Touched += SendInputPeriodStarted;
			m_dragger.Released += SendInputPeriodEnded;
			m_dragger.DragEnded += SendDragInputEnded;
			m_dragger.Dragged += OnDragged;
		}

		public override void Disconnect()
		{
			m_dragger.Touched -= SendInputPeriodStarted;
			m_dragger.Released -= SendInputPeriodEnded;
			m_dragger.DragEnded -= SendDragInputEnded;
			m_dragger.Dragged -= OnDragged;
			m_dragger.Disconnect();
		}

		private void OnDragged(Dragger.Drag drag)
		{
			SendInput(Interpret(drag));
		}
	}
}
