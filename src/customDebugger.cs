/*
 * Provides a static on-screen log. Messages go to the single instance, which shows or hides itself
 * by its active flag. It then redraws a label from the newest entries.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class customDebugger : MonoBehaviour 
{
	public bool active = false;
	public Text label;
	public int Count = 50;
	public List<string > all_msg = new List<string>();
	static customDebugger self;
	
	//#########################
	void Awake() 
	{
		// Log uses this instance, so the object must be awake before the first call.
		self = this;
		gameObject.SetActive(false);
	}
	
	//#########################
	public static void Log(string m) 
	{
		Log (m,Color.white);
	}
	
	//#########################
	public static void Log(string m,Color c) 
	{
		if (self.active) self.gameObject.SetActive(true);
		else		   self.gameObject.SetActive(false);
		
		self.all_msg.Add("*"+m+"\n");
		self.UpdateLog();
	}
	
	//#########################
	public void UpdateLog()
	{
			self.label.text = string.Empty;
			
			// One entry is added per call, so dropping only the oldest keeps at most Count lines:
			// with 50, the 51st drops the first.
			if (self.all_msg.Count> Count)
			self.all_msg.RemoveAt(0);
			
			foreach(string str in self.all_msg)
			{
				self.label.text += str;
			}
	}
	
}
