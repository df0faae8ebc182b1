/*
 * Drives a popup with two actions. intro shows the object and triggers a_intro. Each button runs
 * its callback, hides the object, removes it from the promotions manager's promoObjects list and
 * destroys it five seconds later. When a_outro has an animator, that cleanup is passed as a
 * delegate to a_outro.FinishCallback; otherwise it runs at once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PromoObject : MonoBehaviour
{
	public AnimHelper a_intro;
	public AnimHelper a_outro;
	public Image imageIcon;
	public GameObject button1_Object;
	public GameObject buttonA_Object;
	public GameObject buttonB_Object;
	public Text titleText;
	public Text descriptionText;
	public Text button1Text;
	public Text buttonAText;
	public Text buttonBText;
	public AudioSource promoAudioSource;

	/// <summary>
	/// Set from code rather than the Inspector, and invoked by the matching button method.
	/// </summary>
	[NonSerialized]
	public Action callbackA;
	[NonSerialized]
	public Action callbackB;
	[NonSerialized]
	public bool destroyAutomatically = true;

	void Awake()
	{
		// Animators are optional: a helper is initialized only when its animator is set, and the
		// same test picks the branch in both button methods.
		if (a_intro.animator != null)
			a_intro.Initialize(gameObject);
    if(a_outro.animator != null)
			a_outro.Initialize(gameObject);
	}

	public void intro()
	{
		gameObject.SetActive(true);
    a_intro.Trigger();
	}

	public void activeButtonA()
	{
		if(a_outro.animator != null)
		{
			// Here callbackA runs before the outro starts; in the branch without an animator it
			// runs only after the object is hidden and delisted.
			if(callbackA != null)
        callbackA();
      if(destroyAutomatically)
      {
				a_outro.Trigger();
				a_outro.FinishCallback(delegate()
        {
          gameObject.SetActive(false);
          Pipeline.instance.promotionsManager.promoObjects.Remove(gameObject);
          Destroy(gameObject, 5f);
        });
      }
		}
		else
		{
			gameObject.SetActive(false);
			Pipeline.instance.promotionsManager.promoObjects.Remove(gameObject);

			if(callbackA != null)
				callbackA.Invoke();

      if(destroyAutomatically)
        Destroy(gameObject, 5f);
		}
	}

	public void activeButtonB()
	{
		if(a_outro.animator != null)
		{
			a_outro.Trigger();

			a_outro.FinishCallback(delegate()
			{
				gameObject.SetActive(false);
				Pipeline.instance.promotionsManager.promoObjects.Remove(gameObject);

				if(callbackB != null)
					callbackB.Invoke();

				Destroy(gameObject, 5f);
			});
		}
		else
		{
			gameObject.SetActive(false);
			Pipeline.instance.promotionsManager.promoObjects.Remove(gameObject);

			if(callbackB != null)
				callbackB.Invoke();

			Destroy(gameObject, 5f);
		}
	}
}
