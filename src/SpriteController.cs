/*
 * Shows only the sprite at index num; an out-of-range num hides all of them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// モニターの画像切り替え
/// </summary>
public class SpriteController : MonoBehaviour {
    public List<GameObject> sprites;

    public void ChangeNum (int num) {
        for (int i = 0; i < sprites.Count; i++) {
            sprites[i].SetActive(i == num);
        }
    }
}
