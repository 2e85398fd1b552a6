using UnityEngine;
using UnityEngine.SceneManagement;

public class Menu : MonoBehaviour
{
    [SerializeField] private GameObject SettingsPanel;
    void Awake()
    {
        if (SettingsPanel != null)
        {
            // Hide the settings panel at start.
            SettingsPanel.SetActive(false); // Скрываем панель настроек при старте
        }   
    }
    public void StartGame()
    {
        // Load the main game scene; the name must match a scene in the build settings.
        SceneManager.LoadScene("SampleScene"); // Загружаем основную игровую сцену
    }

    public void QuitGame()
    {
        Application.Quit(); // Выходим из игры
    }
    public void ToggleSettingsPanel()
    {
        if (SettingsPanel != null)
        {
            bool isActive = SettingsPanel.activeSelf;
            // Toggle the settings panel visibility.
            SettingsPanel.SetActive(!isActive); // Переключаем видимость панели настроек
        }
    }
}
