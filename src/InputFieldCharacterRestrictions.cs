/*
 * Strips every character listed in reservedChars from an InputField's text, keeps the rest in
 * order, and writes the result back to the field.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputFieldCharacterRestrictions : MonoBehaviour
{
    // We can't have any of these characters in our name
    public static char[] reservedChars =
    {
        '|',
        '\\', '?', '*', '<', '"', ':', '>', '[', ']', '/', '\'',
    };
    
    // Gets text and restricts wrong characters
    public void CleanString(InputField inputField)
    {
        string cleanString = string.Empty;
        foreach (char currentChar in inputField.text.ToCharArray())
        {
            bool invalidChar = false;
            // Scans the reserved set and stops at the first match, so "a?b:c" becomes "abc".
            foreach (char reservedChar in reservedChars)
            {
                if (currentChar == reservedChar)
                {
                    invalidChar = true;
                    break;
                }
            }
            if (invalidChar == false)
                cleanString += currentChar;
        }
        // The whole text is replaced, even when nothing was removed.
        inputField.text = cleanString;
    }
}
