/*
 * Confirming the prompt quits the application.
 */
using UnityEngine;

namespace LORVINEX
{
    public class UIQuitPrompt : UIBase
    {
        public void OnYesBtn()
        {
            Application.Quit();
        }
    }
}
