using System.Reflection;
using UnityEngine;
using Xunit;

public class FlowTests : GameTest
{
	private FlowFacade _flow;

	/// <summary>
	/// A UI root carrying the flow, with the given screens under it.
	/// </summary>
	private Transform MakeRoot()
	{
		_flow = Make<FlowFacade>("UIRoot");
		return _flow.transform;
	}

	/// <summary>
	/// A screen under the root whose widget fields each get a bare child named after the field.
	/// </summary>
	private T MakeScreen<T>(Transform root) where T : Component
	{
		T screen = Make<T>(typeof(T).Name, root);
		foreach (FieldInfo field in typeof(T).GetFields())
		{
			if (typeof(Component).IsAssignableFrom(field.FieldType) && field.GetValue(screen) == null)
			{
				GameObject widget = new GameObject(field.Name);
				widget.transform.parent = screen.transform;
				field.SetValue(screen, field.FieldType == typeof(Transform) ? widget.transform
					: typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(field.FieldType).Invoke(widget, null));
			}
		}
		return screen;
	}

	/// <summary>
	/// The boot screens (title, one logo, loading) and the managers behind the loading screen.
	/// </summary>
	private LoadingWQuote MakeBoot(Transform root, string mainStartScreen)
	{
		MakeScreen<TitleLoader>(root);
		MakeScreen<Logos>(root)._logosToDisplay = new Texture[] { new Texture2D(64, 32) };
		Make<TipsManager>("Tips");
		Make<QuoteManager>("Quotes");
		FlowFacade.SetFlowVariable("MainStartScreen", mainStartScreen);
		return MakeScreen<LoadingWQuote>(root);
	}

	[Fact]
	public void FirstBootOpensTheTutorialDialogueAndItsEndLeadsToTheObjectives()
	{
		Transform root = MakeRoot();
		LoadingWQuote loading = MakeBoot(root, "BattleFlow");
		FlowFacade.SetFlowVariable("BattleStartScreen", "DialogueOverlayTutorial");
		FlowFacade.SetFlowVariable("LevelSelected", "Level_FO00OF");
		DialogeOverlay dialogue = MakeScreen<DialogeOverlay>(root);
		DialogueManager chains = Make<DialogueManager>("Dialogues");
		chains._imageTextures = new DialogueImageTexture[0];
		chains._dialogueChains = new DialogueChain[] { new DialogueChain() };
		chains._dialogueChains[0]._name = "Intro";
		chains._dialogueChains[0]._chain = new DialogueEntry[] { new DialogueEntry(), new DialogueEntry() };
		chains._dialogueChains[0]._chain[0]._localisationId = "Tutorial.OfficerIntro";
		chains._dialogueChains[0]._chain[1]._localisationId = "Tutorial.YourObjective";
		DialogeOverlay._nextDialogue = "Intro";
		Make<SFXTriggerManager>("SFX")._triggers = new System.Collections.Generic.List<SFXTriggerManager.Trigger>();

		Frames(105);
		loading.onContinuePressed();
		Frames(4);
		Assert.Equal("FrontEndFlow.BattleFlow.DialogueOverlayTutorial", _flow.CurrentLocation);
		Assert.Equal(LocalisationFacade.Instance.GetString("Tutorial.OfficerIntro"), dialogue._dialogueLabel.text);

		dialogue.OnNextPressed();
		Frames(10);
		Assert.Equal(LocalisationFacade.Instance.GetString("Tutorial.YourObjective"), dialogue._dialogueLabel.text);
		dialogue.OnNextPressed();
		Frames(12);
		Assert.Equal("FrontEndFlow.BattleFlow.TutorialObjectives", _flow.CurrentLocation);
		Assert.False(dialogue.gameObject.activeInHierarchy);
	}
}
