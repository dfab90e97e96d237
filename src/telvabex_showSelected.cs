/*
 * Shows the selected item's LevelInformation name in selectedLabel. With an enabled UILocalize2 it
 * sets the key, sets language N and relocalizes; otherwise it writes plain text.
 */
using UnityEngine;

public class telvabex_showSelected : MonoBehaviour
{
	public UILabel selectedLabel;
	
	// Use this for initialization
	void Start()
	{
	
	}
	
	void OnSelectItem( GameObject obj )
	{
		LevelInformation info = obj.GetComponent<LevelInformation>();
		if( info )
		{

			UILocalize2 localize = selectedLabel.GetComponent<UILocalize2>();
			if( localize && localize.enabled )
			{
				localize.mLanguage = LanguageCode.N;
				localize.key = info.name;
				localize.OnLocalize();
			}
			else
			{
				selectedLabel.text = info.name;
			}
		}
	}
}
