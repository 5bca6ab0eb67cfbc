/*
 * Holds settings only: a root object, a file name and a starting index.
 */
using UnityEngine;

public class TextExportData : MonoBehaviour
{
	public GameObject rootObject;
	public string filename = "English.txt";
	public int startIndex = 1000;
}
