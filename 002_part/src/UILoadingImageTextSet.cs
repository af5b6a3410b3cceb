/*
 * Fills the loading screen's labels with localized text from the caption table: one loading label
 * plus two text lines for each of three loading images.
 */
using UnityEngine;

public class UILoadingImageTextSet : MonoBehaviour {
	public UILabel UILabelLoading;
	public UILabel UILabelLoading01_01;
	public UILabel UILabelLoading01_02;
	public UILabel UILabelLoading02_01;
	public UILabel UILabelLoading02_02;
	public UILabel UILabelLoading03_01;
	public UILabel UILabelLoading03_02;

	/// <summary>
	/// Each label receives the caption whose key follows its field name; for example,
	/// UILabelLoading02_01 gets LoadingImage02_Text01. TableManager must already hold captions for
	/// the current language when this runs.
	/// </summary>
	public void TextSetting () 
	{
		UILabelLoading.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("LoadingImage_Loading");
		UILabelLoading01_01.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("LoadingImage01_Text01");
		UILabelLoading01_02.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("LoadingImage01_Text02");
		UILabelLoading02_01.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("LoadingImage02_Text01");
		UILabelLoading02_02.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("LoadingImage02_Text02");
		UILabelLoading03_01.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("LoadingImage03_Text01");
		UILabelLoading03_02.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("LoadingImage03_Text02");
	}
}
