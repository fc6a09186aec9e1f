// Stand-in for NGUI's UILocalize (third-party UI library)
using UnityEngine;

/// <summary>
/// Puts the current language's text for key into the label on the same object, on Start, when
/// enabled again and when the language changes. With no key, the label's own text is the key.
/// </summary>
public class UILocalize : MonoBehaviour
{
	public string key;

	bool mStarted;

	void Start()
	{
		mStarted = true;
		Localize();
	}

	void OnEnable()
	{
		if (mStarted) Localize();
	}

	void OnLocalize(Localization loc)
	{
		Localize();
	}

	public void Localize()
	{
		UILabel label = GetComponent<UILabel>();
		if (label == null) return;
		if (string.IsNullOrEmpty(key)) key = label.text;
		label.text = Localization.instance.Get(key);
	}
}
