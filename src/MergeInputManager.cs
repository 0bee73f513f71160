using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MyBox;

public class MergeInputManager : MonoBehaviour
{
	#region General.
	[Space(10)]
	[Header("General References")]
	[SerializeField] private Camera gameCamera = default;
	[SerializeField] private LayerMask slotLayer = default;
	#endregion

	#region SFX
	[Header("Audio")]
	[SerializeField] private AudioSource audioSource = default;
	[SerializeField] private AudioClip pickBagClip = default;
	[SerializeField] private AudioClip dropBagClip = default;
	[SerializeField] private AudioClip uncrateClip = default;
	#endregion
	private Transform mergerSelected;
	private ShelfSlotBehavior slotSelected;
	private Vector3 mergerOriginPos;

	void Start()
	{
		Input.multiTouchEnabled = false;
	}

	void Update()
	{
		if(TouchDetect.TouchStart())
		{
			if(EventSystem.current.IsPointerOverGameObject(TouchDetect.CurrentTouch.fingerId))
			{
				return;
			}
			else
			{
				if(mergerSelected == null)
				{
					PickMerger();
				}
			}
		}
		if(TouchDetect.Touching())
		{
			if(mergerSelected != null)
			{
				MoveMerger();
			}
		}
		if(TouchDetect.TouchEnd())
		{
			if(mergerSelected != null)
			{
				ReleaseMerger();
			}
		}
	}

	/// <summary>
	/// Converts Input position to the point that its raycasting from.
	/// Used to determine the origin of the ray input.
	/// (But currently it's not converting the zPos correctly)
	/// </summary>
	private Vector3 GetRayOrigin()
	{
		return gameCamera.ScreenToWorldPoint(Input.touches[0].position);
	}

	/// <summary>
	/// Picks up seleted merger from slot to move.
	/// </summary>
	private void PickMerger()
	{
		var hit2D = Physics2D.Raycast(GetRayOrigin(), Vector2.zero, Mathf.Infinity);
		if (hit2D.collider != null && hit2D.collider.CompareTag("Slot"))
		{
			var _slot = hit2D.transform.GetComponent<ShelfSlotBehavior>();
			if (_slot.currentMergerBox != null)
			{
				var mergerBox = _slot.currentMergerBox.GetComponent<MergerBoxBehaviour>();
				if(mergerBox.type == BoxType.Normal)
				{
					audioSource.PlayOneShot(uncrateClip);
				}
				mergerBox.Clicked();
			}
			else if (_slot.currentMergerObj != null && !_slot.automating)
			{
				audioSource.PlayOneShot(pickBagClip);

				mergerSelected = _slot.currentMergerObj.transform;
				mergerSelected.GetComponent<Renderer>().sortingOrder = 100;
				slotSelected = _slot;
				slotSelected.picking = true;

				mergerOriginPos = slotSelected.transform.position;

				ShelfController.Instance.HighlightMerger((mergerSelected.GetComponent<MergerBehavior>()).merger.level, slotSelected);
			}
		}
	}

	/// <summary>
	/// Moving the selected merger along the user input.
	/// </summary>
	private void MoveMerger()
	{
		Vector3 t = TouchDetect.ScreenToWorld(gameCamera);
		Vector3 pos = new Vector3(t.x, t.y, 0);
		mergerSelected.position = pos;
	}

	/// <summary>
	/// Process for releasing the seleected merger.
	/// </summary>
	private void ReleaseMerger()
	{
		var hit2D = Physics2D.Raycast(mergerSelected.position, Vector2.zero, 10, slotLayer);
		if (hit2D.collider != null && !hit2D.collider.GetComponent<ShelfSlotBehavior>().automating)
		{
			if(MyPlayerPrefs.IsMergeTutorialDone)
			{
				if (!hit2D.collider.GetComponent<ShelfSlotBehavior>().ProcessInput(slotSelected,
						mergerSelected.gameObject, mergerOriginPos))
				{
					audioSource.PlayOneShot(dropBagClip);
				}
			}
			else
			{
				if(!hit2D.collider.GetComponent<ShelfSlotBehavior>().ProcessMergeOnly(slotSelected,
						mergerSelected.gameObject, mergerOriginPos))
				{
					audioSource.PlayOneShot(dropBagClip);
				}
			}
		}
		else
		{
			audioSource.PlayOneShot(dropBagClip);

			StartCoroutine(SnapPos(mergerSelected, mergerSelected.position, mergerOriginPos, 0.1f));
		}

		if (mergerSelected != null)
		{
			mergerSelected.GetComponent<Renderer>().sortingOrder = 99;
			mergerSelected = null;
			ShelfController.Instance.StopHighlightMerger();
		}
		if (slotSelected != null)
		{
			slotSelected.picking = false;
			slotSelected = null;
		}
	}

	/// <summary>
	/// Animate the merger position from the clicked position back to the original slot position.
	/// </summary>
	/// <param name="_transform">The merger Transform.</param>
	/// <param name="_origin">Start position.</param>
	/// <param name="_destination">Destination position.</param>
	/// <param name="_lerpDuration">Time duration.</param>
	/// <param name="_lerpDone">Invoke event afterwards.</param>
	private IEnumerator SnapPos(Transform _transform, Vector3 _origin, Vector3 _destination, float _lerpDuration, System.Action _lerpDone = null)
	{
		var i = 0.0f;
		var rate = 1.0f / _lerpDuration;

		while (i < 1.0f)
		{
			i += Time.unscaledDeltaTime * rate;
			_transform.position = Vector3.Lerp(_origin, _destination, Mathf.SmoothStep(0.0f, 1.0f, i));
			yield return null;
		}
		_lerpDone?.Invoke();
	}
}
