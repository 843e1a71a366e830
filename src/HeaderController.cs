/*
 * Refresh shows the header name for the current UI state in this label and sets the gems object's
 * visibility from that header's flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
 
public class HeaderController : MonoBehaviour {
    [Header("Headers")]
    [SerializeField]
    List<Header> headers;

    Text text;

    [SerializeField]
    GameObject gems;

    void Awake() {
        text = GetComponent<Text>();
    }

    public void Refresh() {
        for (int i = 0; i < headers.Count; i++) {
            // The first matching entry wins; if none matches, the text and the gems visibility
            // keep their previous values.
            if (headers[i].StateUI == StateManager.StateUI) {
                text.text = headers[i].Name;

                gems.SetActive(headers[i].Gems);
                break;
            }
        }
    }

    [Serializable]
    public class Header {
        public StateUI StateUI;
        public string Name;
        public bool Gems;
    }
}
