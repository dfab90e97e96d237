/*
 * Clicking sends an SDNet password-recovery request for the email label's text behind a loading
 * screen. The callback hides it, then on OK shows success and pops the last command, otherwise
 * shows the error and sends DeActivate to this object.
 */
using UnityEngine;

public class RequestPasswordButton : MonoBehaviour {
	
	public UILabelDynamic email;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnClick()
	{
		Manager m = FindObjectOfType(typeof(Manager)) as Manager;
		if(m)
		{
			m.ShowLoading("Request New Password",true);
		}
		
		string e = email.TextKey;
		
		
		StartCoroutine(SDNet.Instance.RecoverPW(new SDNet.OnNetResult(OnRecoverPW),e));
	}
	
	void OnRecoverPW(
					SDNet.ReturnCode code,
					string result,
					byte[] bytes)
	{
		Manager m = FindObjectOfType(typeof(Manager)) as Manager;
		if(m)
		{
			m.HideLoading("Request New Password");
		}
		
		if(code == SDNet.ReturnCode.OK)
		{
			GuiManager._ShowMessage("request password succeed",5,Color.green);
			if(m)
			{
				m.DoPopLastCommand();
			}
		}
		else
		{
			GuiManager._ShowMessage("request password failed \n " + result,7,Color.red);						
			gameObject.SendMessage("DeActivate");
		}
	}
	
	
}
