using UnityEngine;

/// <summary>
/// One dialog line and the answers offered to it.
/// </summary>
public class Phrase : MonoBehaviour {
    /// <summary>
    /// Текст фразы. Задается вручную, и может быть любой. (На русском, английском, ...)
    /// </summary>
    public string text;

    /// <summary>
    /// Варианты ответов.
    /// </summary>
    public string[] answers;
}
