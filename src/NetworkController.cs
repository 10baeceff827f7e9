/*
 * Lives for the whole app and shows the no-network panel when a server call fails for want of a
 * network. Each failed call hands in the action that repeats it; the panel's Retry button hides
 * the panel and runs every action handed in since it was shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NetworkController : MonoBehaviour {

	public GameObject panel;

	List<Action> retries = new List<Action>();

	public static NetworkController Instance
	{
		get; private set;
	}

	void Awake () {
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start () {
		panel.SetActive(false);
	}

	public void Show(Action retry)
	{
		retries.Add(retry);
		panel.SetActive(true);
	}

	public void Retry()
	{
		panel.SetActive(false);
		List<Action> toRun = retries;
		retries = new List<Action>();
		foreach (Action a in toRun) {
			a();
		}
	}
}
