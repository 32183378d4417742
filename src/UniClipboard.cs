/*
 * Reads and writes the system clipboard through GUIUtility.systemCopyBuffer, reached by
 * reflection. UniClipboard creates one StandardBoard on first use and forwards SetText and GetText
 * to it through IBoard. StandardBoard looks the static property up once, trying public and then
 * non-public bindings, and caches the PropertyInfo. If neither lookup finds it, the first
 * clipboard call throws.
 */
using System.Reflection;
using UnityEngine;

/// <summary>
/// Static access to the system clipboard.
/// </summary>
public class UniClipboard
{
    private static IBoard _board;

    private static IBoard board
    {
        get
        {
            if (_board == null)
            {
                // Created on first access and reused for every later call.
                _board = new StandardBoard();
            }
            return _board;
        }
    }

    public static void SetText(string str)
    {
        board.SetText(str);
    }

    public static string GetText()
    {
        return board.GetText();
    }
}

/// <summary>
/// Interface for clipboard controls.
/// （クリップボード操作用のインターフェイス）
/// </summary>
internal interface IBoard
{
    void SetText(string str);
    string GetText();
}

/// <summary>
/// Default implement.
/// （デフォルトの実装）
/// </summary>
internal class StandardBoard : IBoard
{
    private static PropertyInfo m_systemCopyBufferProperty = null;
    private static PropertyInfo GetSystemCopyBufferProperty()
    {
        if (m_systemCopyBufferProperty == null)
        {
            var T = typeof(GUIUtility);
            m_systemCopyBufferProperty = T.GetProperty("systemCopyBuffer", BindingFlags.Static | BindingFlags.Public);
            if (m_systemCopyBufferProperty == null)
            {
                m_systemCopyBufferProperty = T.GetProperty("systemCopyBuffer", BindingFlags.Static | BindingFlags.NonPublic);
            }
            if (m_systemCopyBufferProperty == null)
            {
                // Nothing is cached on failure, so each later call repeats the lookup and throws
                // again.
                throw new System.Exception("Can't access internal member 'GUIUtility.systemCopyBuffer' it may have been removed / renamed");
            }
        }
        return m_systemCopyBufferProperty;
    }

    public void SetText(string str)
    {
        // The property is static, so the target object is null.
        GetSystemCopyBufferProperty().SetValue(null, str, null);
    }

    public string GetText()
    {
        return (string)GetSystemCopyBufferProperty().GetValue(null, null);
    }
}
