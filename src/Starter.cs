using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Starter : MonoBehaviour
{
    [SerializeField] private Image loadProgress;
    [SerializeField] private Image logoIn;

    private IEnumerator Start()
    {
        // Starts fully transparent; the fade only reaches half opacity.
        this.logoIn.color = new Color(1, 1, 1, 0);
        this.logoIn.DOFade(0.5f, 2.5f);
        yield return new WaitForSeconds(1f);
        this.loadProgress.DOFillAmount(1, 1f);
        yield return new WaitForSeconds(1f);

        // Loads after about two seconds, while the 2.5 second fade is still running.
        SceneManager.LoadScene("main");
    }
}
