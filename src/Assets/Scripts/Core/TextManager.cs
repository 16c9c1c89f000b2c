/*
 * Upper-cases singleton lookups; ChangeLanguage re-runs LocalizationManager init, then has the
 * menu controller refresh its text.
 */
using UnityEngine;

public class TextManager : MonoBehaviour
{
    public MenuUIController menuUIController;

    public string GetText(string id)
    {
        return LocalizationManager.i.GetText(id).ToUpper();
    }

    public void ChangeLanguage(string lang)
    {
        LocalizationManager.i.init(lang);
        ReloadMenuTexts();
    }

    public void ReloadMenuTexts()
    {
        menuUIController.SetText();
    }
}
