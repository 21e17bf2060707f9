/*
 * LanguageItemData holds one language's code, flag sprite path, display name and culture name,
 * built by chained setters that return the same instance. LanguageItem shows that data in one row
 * and toggles a selection mark.
 */
using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;

namespace QuaroNor.UI {
	public class LanguageItemData {
		public string languageCode;
		public string flag;
		public string name;
		public string cultureName;

		public LanguageItemData(string languageCode) {
			this.languageCode = languageCode;
		}

		public LanguageItemData setFlag(string flag) {
			this.flag = flag;
			return this;
		}

		public LanguageItemData setName(string name) {
			this.name = name;
			return this;
		}

		internal LanguageItemData setCulture(string cultureName)
		{
			this.cultureName = cultureName;
			return this;
		}
	}

	public class LanguageItem : MonoBehaviour {
		public Image flag;
		public Text languageName;
		public GameObject selectedMark;

		public LanguageItemData data;

		public void setData(LanguageItemData data) {
			this.data = data;
			// The flag string is a Resources path, and Resources.Load gives null when no sprite is
			// found there.
			flag.sprite = Resources.Load<Sprite> (data.flag);
			languageName.text = data.name;
		}

		/// <summary>
		/// Only the mark's visibility changes; the stored data is untouched.
		/// </summary>
		public void setSelected(bool isSelected) {
			selectedMark.SetActive (isSelected);
		}
	}

}	
