/*
 * Holds a board name and an editable layout text as serialized fields with no behaviour; rows are
 * split by newlines and entries by commas.
 */
using UnityEngine;

public class BoardLayoutCreator : MonoBehaviour
{
	public string boardName = string.Empty;
	public string boardLayoutString =	"___, __f, _dx, 2fC, xxx,\n" +
										"df5, 2a5, h_C, h___, 5x3,\n" +
                                        "__8, 1_5, __d, 2__, 3ax,\n" +
                                        "3_a, 4_K, h__, 4e_, C25,\n" +
                                        "__C, kxb, 4vA, ____, 52B\n";
}
