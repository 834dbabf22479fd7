/*
 * Contract for playing a sound file and showing an alert dialog whose message carries a type.
 */
namespace Prilarel.Scripts.Api.Adapters;

public enum AlertType
{
    Good,
    Bad,
    Neutral,
    Important
}

public interface IAlertAdapter
{
    void PlaySound(string filePath);
    void ShowDialog(AlertType type, string message);
}
