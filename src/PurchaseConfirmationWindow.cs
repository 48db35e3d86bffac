using UnityEngine;


public class PurchaseConfirmationWindow : MonoBehaviour
{
	public GameObject window;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	/// <summary>
	/// Hiding the whole object also hides window; OK hides only window and leaves this object
	/// active.
	/// </summary>
	public void ActiveAll(bool _active)
	{
		gameObject.SetActive(_active);
		ActiveWindow(_active);
	}

	public void ActiveWindow(bool _active)
	{
		window.SetActive(_active);
	}

	public void OnConfirmationOkButton()
	{
		ActiveWindow(false);
	}

	public void OnConfirmationCancelButton()
	{
		ActiveAll(false);
	}
}
