/*
 * Hosts one pooled info object at a time. Show reparents the object, copies its size onto this
 * panel, centres it and places the panel. Hide detaches all children but returns only shownInfo to
 * the pool.
 */
using TMPro;
using UnityEngine;

public class GenericInfoDisplay : MonoBehaviour {
	public GameObject shownInfo;

	public void Show(GameObject _info, Vector2 anchoredPos) {
		gameObject.SetActive(true);
		this.shownInfo = _info;
		this.shownInfo.transform.SetParent(this.transform);
		(this.transform as RectTransform).sizeDelta = (this.shownInfo.transform as RectTransform).sizeDelta;
		(this.shownInfo.transform as RectTransform).anchoredPosition = (this.transform as RectTransform).sizeDelta / 2;
		(this.transform as RectTransform).anchoredPosition = anchoredPos;
		this.shownInfo.transform.localScale = this.transform.localScale;
	}

	public void Hide() {
		this.transform.DetachChildren();
		ColdwildPoolManager.Return(this.shownInfo);
		this.gameObject.SetActive(false);
	}
}
