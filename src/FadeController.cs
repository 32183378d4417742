/*
 * Fades UI screens in, out or across by stepping the alpha of each screen's CanvasGroup once per
 * fixed update, adding a CanvasGroup where a screen has none. Each method is a coroutine the
 * caller must start, and each can show Blocker for the whole fade. A single instance is kept
 * across scene loads through the static Instance. The single-object and array overloads follow the
 * same steps; the array ones apply one alpha to every element.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FadeController : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject.
    /// </summary>
    public static FadeController Instance;
    public GameObject Blocker;
    /// <summary>
    /// For most methods this is the fade duration in seconds, because each fixed step changes alpha
    /// by fixedDeltaTime / TransitionSpeed. The array ScreenFadeOut uses it as a rate instead.
    /// </summary>
    public float TransitionSpeed = 1.0f;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
        
        DOTween.Init();
    }

    #region SwitchScreen
    public IEnumerator ScreenTransit(GameObject screen1,GameObject screen2,bool isDeActiveScreen1=false, float customSpeed = 0, bool isBlockClick = true)
    {
        // Returning here leaves Blocker untouched, since it has not been shown yet.
        if (screen1 == null || screen2 == null) yield break;
        if (screen1 == screen2) yield break;
        
        // Blocker is shown before any screen changes and hidden only at the end, so input stays
        // blocked for the whole fade.
        if (isBlockClick) 
            Blocker.SetActive(true);

        /*screen1.. fadeout*/
        CanvasGroup screen1CG = screen1.GetComponent<CanvasGroup>();

        if (screen1CG == null)
        {
            screen1CG = screen1.AddComponent<CanvasGroup>();
        }

        /*screen2.. fadein*/

        CanvasGroup screen2CG = screen2.GetComponent<CanvasGroup>();

        if (screen2CG == null)
        {
            screen2CG = screen2.AddComponent<CanvasGroup>();
        }
        // screen2 is made fully transparent before it is activated, so it starts the fade
        // invisible.
        screen2CG.alpha = 0;
        screen2.SetActive(true);

        float alpha1 = 1;
        float alpha2 = 0;

        // Example: fixedDeltaTime 0.02 and speed 1 give a step of 0.02, so the fade takes 50 fixed
        // steps, about one second; a customSpeed of 0.5 halves that. A zero customSpeed falls back
        // to TransitionSpeed, and Abs makes a negative speed act as a positive one.
        float TransitionTime = customSpeed != 0 ? Mathf.Abs(Time.fixedDeltaTime  /customSpeed) : Mathf.Abs(Time.fixedDeltaTime / TransitionSpeed);
        // Both alphas move by the same step from 1 and 0, so screen2 becomes opaque as screen1
        // reaches zero. screen1 starts from 1 whatever its current alpha is.
        while (alpha1 > 0)
        {
            alpha1 = System.Math.Clamp(alpha1 - TransitionTime, 0, 1);
            alpha2 = System.Math.Clamp(alpha2 + TransitionTime, 0, 1);

            screen1CG.alpha = alpha1;
            screen2CG.alpha = alpha2;

            yield return new WaitForFixedUpdate();

        }

        yield return new WaitForFixedUpdate();



        // screen1 keeps alpha 0 afterwards whether or not it is deactivated; a later fade-in
        // resets it before raising it.
        if (isDeActiveScreen1)
        {
            screen1.SetActive(false);
        }
        
        if (isBlockClick) 
            Blocker.SetActive(false);
    }

    /// <summary>
    /// In the array crossfade, every element of screen1 fades out and every element of screen2
    /// fades in, using one shared pair of alphas.
    /// </summary>
    public IEnumerator ScreenTransit(GameObject[] screen1, GameObject[] screen2, bool isDeActiveScreen1 = false, float customSpeed = 0, bool isBlockClick = true)
    {    
        
        if (screen1 == null || screen2 == null) yield break;
        // This compares array references, not contents, so two different arrays that hold the same
        // screens still run the fade.
        if (screen1 == screen2) yield break;

        List<CanvasGroup> screen1CG = new List<CanvasGroup>();
        
        List<CanvasGroup> screen2CG = new List<CanvasGroup>();
        
        if (isBlockClick) 
            Blocker.SetActive(true);
        
        // The CanvasGroups are collected first, so the loop below can set all of them on each step
        // without looking them up again.
        foreach (GameObject screenObject in screen1) {

            CanvasGroup canvasGroup = screenObject.GetComponent<CanvasGroup>();

            if (canvasGroup == null)
            {
                canvasGroup = screenObject.AddComponent<CanvasGroup>();
            }
            screen1CG.Add(canvasGroup);

        }

        foreach (GameObject screenObject in screen2)
        {
            CanvasGroup canvasGroup = screenObject.GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                canvasGroup = screenObject.AddComponent<CanvasGroup>();
            }
            // Each incoming screen is made transparent before activation, as in the single-object
            // overload.
            canvasGroup.alpha = 0;
            screenObject.SetActive(true);
            screen2CG.Add(canvasGroup);

        }


        float TransitionTime = customSpeed != 0 ? Mathf.Abs(Time.fixedDeltaTime / customSpeed) : Mathf.Abs(Time.fixedDeltaTime / TransitionSpeed);
        float alpha1 = 1;
        float alpha2 = 0;
        while (alpha1 > 0)
        {
            alpha1 = System.Math.Clamp(alpha1 - TransitionTime, 0, 1);
            alpha2 = System.Math.Clamp(alpha2 + TransitionTime, 0, 1);

            screen1CG.ForEach(x =>
            {
                x.alpha = alpha1;
            });

            screen2CG.ForEach(x =>
            {
                x.alpha = alpha2;
            });
            yield return new WaitForFixedUpdate();

        }
        yield return new WaitForFixedUpdate();

        if (isDeActiveScreen1)
        {
            foreach (GameObject screenObject in screen1)
            {
                screenObject.SetActive(false);
            }

        }
        
        if (isBlockClick) 
            Blocker.SetActive(false);

    }

    public IEnumerator ScreenFadeIn(GameObject screen, float customSpeed = 0, Action callback = null, bool isBlockClick = true)
    {

        if (screen == null) yield break;
        
        if (isBlockClick) 
            Blocker.SetActive(true);

        CanvasGroup screenCG = screen.GetComponent<CanvasGroup>();

        if (screenCG == null)
        {
            screenCG = screen.AddComponent<CanvasGroup>();
        }

        screenCG.alpha = 0;
        float alpha = 0;
        screen.SetActive(true);

        float TransitionTime = customSpeed != 0 ? Mathf.Abs(Time.fixedDeltaTime / customSpeed) : Mathf.Abs(Time.fixedDeltaTime / TransitionSpeed);

        while (alpha < 1)
        {
            alpha = System.Math.Clamp(alpha + TransitionTime, 0, 1);
            screenCG.alpha = alpha;
            yield return new WaitForFixedUpdate();

        }
        screenCG.alpha = 1;

        yield return new WaitForFixedUpdate();
        
        if (isBlockClick) 
            Blocker.SetActive(false);
        
        // The callback runs only after the fade completes and Blocker is hidden. It is skipped
        // entirely when screen is null.
        callback?.Invoke();
    }

    public IEnumerator ScreenFadeIn(GameObject[] screen, float customSpeed = 0, Action callback = null, bool isBlockClick = true)
    {

        // Only a null array returns early; an empty array still runs the timed fade, keeps Blocker
        // shown and then calls the callback.
        if (screen == null) yield break;

        List<CanvasGroup> screenCG = new List<CanvasGroup>();
        
        if (isBlockClick) 
            Blocker.SetActive(true);

        foreach (GameObject screenObject in screen)
        {
            CanvasGroup canvasGroup = screenObject.GetComponent<CanvasGroup>();

            if (canvasGroup == null)
            {
                canvasGroup = screenObject.AddComponent<CanvasGroup>();
            }
            canvasGroup.alpha = 0;
            screenObject.SetActive(true);
            screenCG.Add(canvasGroup);

        }

        float TransitionTime = customSpeed != 0 ? Mathf.Abs(Time.fixedDeltaTime / customSpeed) : Mathf.Abs(Time.fixedDeltaTime / TransitionSpeed);
        float alpha = 0;

        while (alpha < 1)
        {

            alpha = System.Math.Clamp(alpha + TransitionTime, 0, 1);

            screenCG.ForEach(x =>
            {
                x.alpha = alpha;
            });
            yield return new WaitForFixedUpdate();


        }
        screenCG.ForEach(x =>
        {
            x.alpha = 1;
        });

        yield return new WaitForFixedUpdate();
        
        if (isBlockClick) 
            Blocker.SetActive(false);
        
        callback?.Invoke();
    }


    public IEnumerator ScreenFadeOut(GameObject screen,bool isDeActiveScreen=false, float customSpeed = 0, Action callback = null, bool isBlockClick = true)
    {
        if (screen == null) yield break;
        
        if (isBlockClick) 
            Blocker.SetActive(true);

        CanvasGroup screenCG = screen.GetComponent<CanvasGroup>();

        if (screenCG == null)
        {
            screenCG = screen.AddComponent<CanvasGroup>();
        }

        // Unlike ScreenFadeIn, this does not activate the screen, and it starts from alpha 1
        // whatever the current alpha is.
        float alpha = 1;


        float TransitionTime = customSpeed != 0 ? Mathf.Abs(Time.fixedDeltaTime /customSpeed) : Mathf.Abs(Time.fixedDeltaTime / TransitionSpeed);

        while (alpha > 0)
        {
            alpha = System.Math.Clamp(alpha - TransitionTime, 0, 1);
            screenCG.alpha = alpha;
            yield return new WaitForFixedUpdate();

        }
        screenCG.alpha = 0;
        
        yield return new WaitForFixedUpdate();

        // Without isDeActiveScreen the screen stays active at alpha 0.
        if (isDeActiveScreen)
        {
            screen.SetActive(false);
        }
        
        if (isBlockClick) 
            Blocker.SetActive(false);
        
        callback?.Invoke();
    }


    public IEnumerator ScreenFadeOut(GameObject[] screen, bool isDeActiveScreen=false, float customSpeed = 0, Action callback=null,bool isBlockClick = true)
    {
        if (screen == null) yield break;
        
        List<CanvasGroup> screenCG = new List<CanvasGroup>();
        
        if (isBlockClick) 
            Blocker.SetActive(true);
        
        foreach (GameObject screenObject in screen)
        {
            CanvasGroup canvasGroup = screenObject.GetComponent<CanvasGroup>();

            if (canvasGroup == null)
            {
                canvasGroup = screenObject.AddComponent<CanvasGroup>();
            }
            screenCG.Add(canvasGroup);

        }


        // Here speed is a rate rather than a duration: a customSpeed of 2 with fixedDeltaTime 0.02
        // gives a step of 0.04, which is 25 steps or about half a second.
        float TransitionTime = customSpeed != 0 ? Mathf.Abs(customSpeed * Time.fixedDeltaTime) : Mathf.Abs(TransitionSpeed* Time.fixedDeltaTime);

        float alpha = 1;

        while (alpha > 0)
        {

            alpha = System.Math.Clamp(alpha - TransitionTime, 0, 1);

            screenCG.ForEach(x =>
            {
                x.alpha = alpha;
            });


            yield return new WaitForFixedUpdate();


        }
        screenCG.ForEach(x =>
        {
            x.alpha = 0;
        });
        yield return new WaitForFixedUpdate();


        if (isDeActiveScreen)
        {
            foreach (GameObject screenObject in screen)
            {
                screenObject.SetActive(false);
            }
        }
        
        if (isBlockClick) 
            Blocker.SetActive(false);

        // The callback runs after Blocker is hidden, as in the other fade methods.
        callback?.Invoke();
    }
    

    #endregion
}
