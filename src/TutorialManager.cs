/*
 * Runs tutorial popups whose shown-count lives in inventory save items. Awake binds levelUp,
 * chargeControls and energyRules to their item and localized text, registering each in tutDic.
 * prompt reads the stored count to decide whether to show, and intro displays the popup and marks
 * input as in UI. The popup's button runs outro, which hides it and then runs the callback given
 * to prompt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour {

	public TutorialProperties collectCandy;
	public TutorialProperties levelUp;
	public TutorialProperties chargeControls;
	public TutorialProperties energyRules;

	[NonSerialized]
	public Inventory inventory;

	public bool enableTutorials = true;

	public Dictionary<int, TutorialProperties> tutDic = new Dictionary<int, TutorialProperties>();

	[NonSerialized]
	public List<GameObject> tutObjects = new List<GameObject>();

	public bool inUI {
		get {
			return tutObjects.Count > 0;
		}
	}

	/// <summary>
	/// Pipeline.instance.language and Pipesession.instance.inventory must already exist when this
	/// runs.
	/// </summary>
	void Awake() {
		enableTutorials = true;

		Language.Spelling.Tutorial textSpelling = Pipeline.instance.language.instance.tutorial;

		inventory = Pipesession.instance.inventory;

		levelUp.Awake(this,
					inventory.get(Inventory.ItemName.Tut_LevelUp),
					textSpelling.levelUp,
					null);

		chargeControls.Awake(this,
					inventory.get(Inventory.ItemName.Tut_ChargeControls),
					textSpelling.chargeControls,
					null);

		energyRules.Awake(this,
					inventory.get(Inventory.ItemName.Tut_Energy),
					textSpelling.energyRules,
					null);

	}

	[Serializable]
	public class TutorialProperties {
		public GameObject UI_Object;
		public AnimHelper a_intro;
		public AnimHelper a_outro;
		public int minRequests = 0;
		public int maxRequests = 1;

		public Button button;
		public Text titleText;
		public Text descriptionText; 
		public Text buttonText;
		public Text[] otherText;

		private TutorialManager manager;
		private Inventory.SaveItem invItem;
		[NonSerialized]
		public Language.Spelling.Tutorial.Pack spellingPack;
		private Action callback;

		private Action<TutorialProperties> introLambda;

		public void Awake(TutorialManager Master, Inventory.SaveItem SaveItem, Language.Spelling.Tutorial.Pack Spelling, Action<TutorialProperties> IntroLambda = null) {
			manager = Master;
			invItem = SaveItem;
			spellingPack = Spelling;
			introLambda = IntroLambda;

			// The key is the object's hash code, so running Awake twice on one entry makes Add
			// throw.
			manager.tutDic.Add(this.GetHashCode(), this);

			if(button != null){
				button.onClick.AddListener(outro);
			}

			if(a_intro.animator != null){
				a_intro.Initialize(UI_Object);
			}

			if(a_outro.animator != null){
				a_outro.Initialize(UI_Object);
			}

		}

		void intro(){
			if(manager.enableTutorials == false){ return; }

			UI_Object.SetActive(true);

			// Only popups with a button block input and count toward inUI.
			if(button != null){
				Pipeline.instance.inputManager.inUI = true;
				Pipeline.instance.tutorialManager.tutObjects.Add(UI_Object);
			}

			if(a_intro.animator != null){
				a_intro.Trigger();
			}

			if(spellingPack != null){
				if(titleText != null){
					titleText.text = spellingPack.title;
				}
				if(descriptionText != null){
					descriptionText.text = spellingPack.description;
				}
				if(buttonText != null){
					buttonText.text = spellingPack.button;
				}
				// Only indexes present in both otherText and the pack's other array are filled.
				for(int i = 0; i < otherText.Length; i++){
					if(i < spellingPack.other.Length){
						otherText[i].text = spellingPack.other[i];
					}
				}
			}

			if(introLambda != null) { introLambda(this); }

		}

		public void outro(){
			// An inactive popup is left alone, so its callback does not run.
			if(UI_Object.activeInHierarchy == false){ return; }

			Pipeline.instance.tutorialManager.tutObjects.Remove(UI_Object);

			if(a_outro.animator != null){
				a_outro.Trigger();
				a_outro.FinishCallback(
					() => {
						UI_Object.SetActive(false);
						
						Pipeline.instance.inputManager.inUI = false;
						if(callback != null) { callback(); }
					}
				);
			}else{
				UI_Object.SetActive(false);
				
				Pipeline.instance.inputManager.inUI = false;
				if(callback != null) { callback(); }
			}
		}

		/// <summary>
		/// Returns true when the popup is shown. invItem._int counts prompts and is raised only
		/// with iterate while below maxRequests. The popup shows when the count read before that
		/// raise is at least minRequests and either below maxRequests or maxRequests is zero or
		/// less. With min 0 and max 1, the first prompt shows it and sets the count to 1, and later
		/// prompts skip it.
		/// </summary>
		public bool prompt(Action Callback = null, bool iterate = true, bool runCallBackOnFail = false){
			bool ret = false;

			callback = Callback;

			// With tutorials off the count is still raised as if shown and false is returned. An
			// entry without a save item returns true without showing anything.
			if(manager.enableTutorials == false){
				if(invItem == null){ return true; }

				if(invItem != null && iterate && invItem._int < maxRequests){
					invItem._int += 1;
				}
				if(callback != null && runCallBackOnFail) { callback(); }
				return false;
			}

			if(invItem == null){ intro(); ret = true; }
			else
			{
				int curRequests = invItem._int;
				if(iterate && curRequests < maxRequests){
					invItem._int += 1;
				}

				if(curRequests >= minRequests && (maxRequests <= 0 || curRequests < maxRequests)){
					intro();
					ret = true;
				}else{
					if(callback != null && runCallBackOnFail) { callback(); }
				}
			}

			return ret;

		}
	}

}
