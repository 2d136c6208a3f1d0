/*
 * Shows popups one at a time by sliding a popup camera between a hidden and a shown local
 * position. EnqueueShow opens an item at once when idle, otherwise queues it. Show fills the
 * labels, turns on only the buttons that have labels, and takes every UI camera except the first
 * out of UIManager. A click while shown calls Hide, which puts those cameras back and starts
 * closing, and then runs the clicked action. When closing ends, the closed action runs and the
 * next queued item opens.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupScript : MonoBehaviour
{
	public enum PopupState
	{
		Hide,
		Opening,
		Show,
		Closing
	}

	/// <summary>
	/// Cycles Hide, Opening, Show, Closing, Hide. Clicks act only in Show.
	/// </summary>
	public PopupState State { get; private set; }

	private readonly Vector3 _showPosition = new Vector3(0, 0, -10);
	/// <summary>
	/// Hidden is 20 units lower on y, with the same z as the shown position.
	/// </summary>
	private readonly Vector3 _hidePosition = new Vector3(0, -20, -10);

	private SpriteText _titleLabel;
	private SpriteText _contentLabel;
	private SpriteText _leftLabel;
	private SpriteText _centerLabel;
	private SpriteText _rightLabel;
	private UIButton _leftButton;
	private UIButton _centerButton;
	private UIButton _rightButton;
	private System.Action _rightAction;
	private System.Action _leftAction;
	private System.Action _centerAction;
	private System.Action _closedAction;
	private Transform _camera;
	/// <summary>
	/// Acceleration in units per second squared. Speed restarts at 0 for every open and close, so
	/// at 60 fps the 20-unit slide takes about 27 frames (n(n+1)/36 = 20).
	/// </summary>
	private float _yAcc = 200;
	private float _ySpeed;
	private PackedSprite _blackBackGround;

	/// <summary>
	/// Cameras taken out in Show, kept in order so Hide can put them back at indices 1, 2 and so
	/// on.
	/// </summary>
	private IList<EZCameraSettings> _tempCameras = new List<EZCameraSettings>();

	void Start()
	{
		this._titleLabel = this.transform.parent.FindChild("TitleLabel").GetComponent<SpriteText>();
		this._contentLabel = this.transform.parent.FindChild("ContentLabel").GetComponent<SpriteText>();
		this._leftLabel = this.transform.parent.FindChild("LeftButton").FindChild("LeftLabel").GetComponent<SpriteText>();
		this._centerLabel = this.transform.parent.FindChild("CenterButton").FindChild("CenterLabel").GetComponent<SpriteText>();
		this._rightLabel = this.transform.parent.FindChild("RightButton").FindChild("RightLabel").GetComponent<SpriteText>();
		this._leftButton = this.transform.parent.FindChild("LeftButton").GetComponent<UIButton>();
		this._centerButton = this.transform.parent.FindChild("CenterButton").GetComponent<UIButton>();
		this._rightButton = this.transform.parent.FindChild("RightButton").GetComponent<UIButton>();
		this._camera = this.transform.parent.FindChild("PopupCamera");
		this._blackBackGround = this.transform.parent.FindChild("BlackBackground").GetComponent<PackedSprite>();
		this._blackBackGround.gameObject.SetActive(false);

		this.State = PopupState.Hide;

		this._camera.localPosition = this._hidePosition;
		
		this.State = PopupState.Hide;

		GameManager.PopupScript = this;
		// Starts inactive; Show reactivates the popup root.
		this.transform.parent.gameObject.SetActive(false);
	}

	/// <summary>
	/// Items waiting while a popup is open or animating.
	/// </summary>
	private readonly Queue<PopupItem> _queue = new Queue<PopupItem>();
	void Update()
	{
		var dt = Time.deltaTime;
		// deltaTime is 0 while timeScale is 0, so fixedDeltaTime keeps the slide moving during a
		// pause.
		if (dt == 0)
		{
			dt = Time.fixedDeltaTime;
		}

		switch (State)
		{
			case PopupState.Hide:
				break;
			case PopupState.Opening:
				var openDirection = (this._showPosition - this._camera.localPosition).normalized;
				this._ySpeed += this._yAcc*dt;
				var openStep = this._ySpeed*dt;

				// Snaps to the target once the remaining distance fits in one step, so the camera
				// never overshoots.
				if (Vector3.Distance(this._showPosition, this._camera.localPosition) > openStep)
				{
					this._camera.localPosition += openDirection*openStep;
				}
				else
				{
					this._camera.localPosition = this._showPosition;
					this.State = PopupState.Show;
					this._blackBackGround.gameObject.SetActive(true);
				}
				break;
			case PopupState.Show:
				break;
			case PopupState.Closing:
				var closeDirection = (this._hidePosition - this._camera.localPosition).normalized;
				this._ySpeed += this._yAcc * dt;
				var closeStep = this._ySpeed * dt;

				if (Vector3.Distance(this._hidePosition, this._camera.localPosition) > closeStep)
				{
					this._camera.localPosition += closeDirection * closeStep;
				}
				else
				{
					this._camera.localPosition = this._hidePosition;
					this.State = PopupState.Hide;
					// The root is deactivated before the closed action runs and before the next
					// item is dequeued. Show turns the root back on for that item.
					this.transform.parent.gameObject.SetActive(false);
					if (this._closedAction != null)
					{
						this._closedAction();
					}

					if (this._queue.Count > 0)
					{
						var item = this._queue.Dequeue();
						this.Show(item);
					}
				}
				break;
		}
	}

	public void EnqueueShow(PopupItem popupItem)
	{
		// Any other state, including Show, queues the item until the current popup has fully
		// closed.
		if (this.State == PopupState.Hide)
		{
			this.Show(popupItem);
		}
		else
		{
			this._queue.Enqueue(popupItem);
		}
	}

	private void Show(PopupItem popupItem)
	{
		this._tempCameras.Clear();
		// Removes index 1 until only the first camera is left, keeping each removed camera in its
		// original order.
		while (GameManager.UIManager.uiCameras.Length != 1)
		{
			this._tempCameras.Add(GameManager.UIManager.uiCameras[1]);
			GameManager.UIManager.RemoveCamera(1);
		}

		this.transform.parent.gameObject.SetActive(true);
		this._blackBackGround.gameObject.SetActive(false);

		this._titleLabel.Text = popupItem.Title;
		this._contentLabel.Text = popupItem.Content;

		// A null label means the action is not copied and the button is hidden.
		if (popupItem.LeftLabel != null)
		{
			this._leftLabel.Text = popupItem.LeftLabel;
			this._leftAction = popupItem.LeftAction;
			this._leftButton.gameObject.SetActive(true);
		}
		else
		{
			this._leftButton.gameObject.SetActive(false);
		}

		if (popupItem.CenterLabel != null)
		{
			this._centerLabel.Text = popupItem.CenterLabel;
			this._centerAction = popupItem.CenterAction;
			this._centerButton.gameObject.SetActive(true);
		}
		else
		{
			this._centerButton.gameObject.SetActive(false);
		}

		if (popupItem.RightLabel != null)
		{
			this._rightLabel.Text = popupItem.RightLabel;
			this._rightAction = popupItem.RightAction;
			this._rightButton.gameObject.SetActive(true);
		}
		else
		{
			this._rightButton.gameObject.SetActive(false);
		}

		this._closedAction = popupItem.ClosedAction;

		this._ySpeed = 0;
		this.State = PopupState.Opening;
	}

	public void Hide()
	{
		this.State = PopupState.Closing;
		this._ySpeed = 0;
		// Re-adds the cameras at index i + 1, in the same order they were removed.
		for (var i = 0; i < this._tempCameras.Count; i++)
		{
			GameManager.UIManager.AddCamera(this._tempCameras[i].camera, this._tempCameras[i].mask,
				this._tempCameras[i].rayDepth, i + 1);
		}

		this._blackBackGround.gameObject.SetActive(false);
	}

	public void RightClick()
	{
		// Clicks during Opening or Closing are ignored, so a double tap runs the action once. Hide
		// runs before the action, so a popup the action enqueues waits until this one has closed.
		if (this.State == PopupState.Show)
		{
			this.Hide();

			if (this._rightAction != null)
			{
				this._rightAction();
			}
		}
	}
	public void LeftClick()
	{
		if (this.State == PopupState.Show)
		{
			this.Hide();

			if (this._leftAction != null)
			{
				this._leftAction();
			}
		}
	}
	public void CenterClick()
	{
		if (this.State == PopupState.Show)
		{
			this.Hide();

			if (this._centerAction != null)
			{
				this._centerAction();
			}
		}
	}
}
