using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What the player sees and touches: the screens shown (active), topmost first, their labels and buttons, and
/// the units in battle. A screen counts as above those that were shown before it.
/// </summary>
public static class PlayerView
{
	private static List<ScreenBase> _shown = new List<ScreenBase>();

	/// <summary>
	/// Called after every frame: screens that have come into view go on top, those gone are dropped.
	/// </summary>
	public static void Observe()
	{
		for (int i = _shown.Count - 1; i >= 0; i--)
		{
			if (_shown[i] == null || !_shown[i].gameObject.activeInHierarchy)
			{
				_shown.RemoveAt(i);
			}
		}
		List<ScreenBase> screens = Engine.FindAll<ScreenBase>();
		for (int i = 0; i < screens.Count; i++)
		{
			if (screens[i].gameObject.activeInHierarchy && !_shown.Contains(screens[i]))
			{
				_shown.Add(screens[i]);
			}
		}
	}

	public static void Show()
	{
		Observe();
		FlowFacade flow = Facades<FlowFacade>.Instance;
		Console.WriteLine("location " + (flow != null && flow.CurrentLocation != "" ? flow.CurrentLocation : "none"));
		for (int i = _shown.Count - 1; i >= 0; i--)
		{
			Console.WriteLine("screen " + _shown[i].name);
			MonoBehaviour[] parts = _shown[i].GetComponentsInChildren<MonoBehaviour>();
			for (int j = 0; j < parts.Length; j++)
			{
				UILabel label = parts[j] as UILabel;
				UIButton button = parts[j] as UIButton;
				if (label != null)
				{
					print("  ", label);
				}
				else if (button != null && visible(button))
				{
					Console.WriteLine("  button " + button.name + " " + calls(button) + (button.isEnabled ? " enabled" : " disabled"));
				}
			}
		}
		// Then the labels drawn on their own, under no screen.
		List<UILabel> labels = Engine.FindAll<UILabel>();
		for (int i = 0; i < labels.Count; i++)
		{
			if (labels[i].gameObject.activeInHierarchy && !onScreen(labels[i].transform))
			{
				print("", labels[i]);
			}
		}
	}

	// A label that is drawn and has text, as "label NAME: text" with its newlines as \n.
	private static void print(string indent, UILabel label)
	{
		if (label.enabled && label.text != "")
		{
			Console.WriteLine(indent + "label " + label.name + ": " + label.text.Replace("\n", "\\n"));
		}
	}

	private static bool onScreen(Transform node)
	{
		for (; node != null; node = node.parent)
		{
			if (node.GetComponent<ScreenBase>() != null)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Clicks the enabled button, on the topmost shown screen that has one, whose onClick calls method: with
	/// argument as its bound value, or, where the button binds no value, with argument given to the method.
	/// </summary>
	public static void Press(string method, string argument)
	{
		Observe();
		UIButton button = null;
		ScreenBase screen = null;
		EventDelegate click = find(method, argument, false, ref button, ref screen);
		if (click == null && button == null && argument != null)
		{
			EventDelegate unbound = find(method, null, true, ref button, ref screen);
			if (unbound != null)
			{
				click = new EventDelegate(unbound.target, method);
				EventDelegate.Parameter parameter = click.parameters[0];
				try
				{
					parameter.value = Convert.ChangeType(argument, parameter.expectedType, CultureInfo.InvariantCulture);
				}
				catch (FormatException)
				{
					Console.WriteLine("[host] " + method + " takes a " + parameter.expectedType.Name + ", not " + argument);
					return;
				}
			}
		}
		if (click == null)
		{
			Console.WriteLine("[host] " + (button != null ? "the button " + button.name + " for " + method + " is disabled" : "no shown button calls " + method + (argument != null ? " " + argument : "")));
			return;
		}
		Console.WriteLine("[host] pressed " + button.name + " on " + screen.name);
		// A click runs each of the button's delegates in turn, as NGUI does.
		List<EventDelegate> clicks = button.onClick.Contains(click) ? button.onClick : new List<EventDelegate> { click };
		try
		{
			EventDelegate.Execute(clicks);
		}
		catch (TargetInvocationException exception)
		{
			Exception e = exception.InnerException;
			Debug.LogError(e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
		}
	}

	/// <summary>
	/// Each live unit in the battle: id, kind, ground position, the screen pixel it is seen at (for tap), health
	/// and what it is doing.
	/// </summary>
	public static void Units()
	{
		Camera view = CombatSimulation.Instance != null ? CombatSimulation.Instance._camForRayCast : null;
		List<ActorBaseProject> actors = Engine.FindAll<ActorBaseProject>();
		int count = 0;
		for (int i = 0; i < actors.Count; i++)
		{
			ActorBaseProject actor = actors[i];
			if (!actor.gameObject.activeInHierarchy || !actor._pIsAlive)
			{
				continue;
			}
			count++;
			Vector3 position = actor.transform.position;
			Vector3 seen = view != null ? view.WorldToViewportPoint(position) : Vector3.zero;
			Console.WriteLine("unit #" + actor._pIdActor + " " + actor.name.Replace("(Clone)", "") + " " + actor._pActorType
				+ " at " + format(position.x) + "," + format(position.z)
				+ (view != null ? " screen " + Math.Round(seen.x * Screen.width) + "," + Math.Round(seen.y * Screen.height) : "") + " health " + format(actor._pHealth) + "/" + format(actor._pHealthMax) + " " + state(actor));
		}
		Console.WriteLine(count + " units");
	}

	private static string state(ActorBaseProject actor)
	{
		if (actor._pIsDying)
		{
			return "dying";
		}
		NavMeshAgent agent = actor._pNavMeshAgent;
		string state = agent != null && agent.enabled && agent.velocity.sqrMagnitude > 0f ? "moving" : "standing";
		if (actor._pHoldingFormation)
		{
			state += ", holding formation";
		}
		else if (actor._pIsJoiningFormation)
		{
			state += ", joining formation";
		}
		if (actor._pTargetActor != null && actor._pTargetActor._pIsAlive)
		{
			state += ", target #" + actor._pTargetActor._pIdActor;
		}
		return state;
	}

	/// <summary>
	/// The first button, topmost screen first, with an onClick delegate for method: bound to argument (any bound
	/// value when it is null) or, when unbound is set, with a parameter left without a value. Sets button and
	/// screen to it, or to the last such button found disabled when no enabled one is there.
	/// </summary>
	private static EventDelegate find(string method, string argument, bool unbound, ref UIButton button, ref ScreenBase screen)
	{
		for (int i = _shown.Count - 1; i >= 0; i--)
		{
			UIButton[] buttons = _shown[i].GetComponentsInChildren<UIButton>();
			for (int j = 0; j < buttons.Length; j++)
			{
				for (int k = 0; k < buttons[j].onClick.Count; k++)
				{
					EventDelegate click = buttons[j].onClick[k];
					if (click.methodName != method || !binds(click, argument, unbound) || !visible(buttons[j]))
					{
						continue;
					}
					button = buttons[j];
					screen = _shown[i];
					if (button.isEnabled)
					{
						return click;
					}
				}
			}
		}
		return null;
	}

	// As NGUI's raycast skips a collider whose own widget is not drawn, a button whose widget is switched off is
	// not seen and takes no touch.
	private static bool visible(UIButton button)
	{
		UIWidget widget = button.GetComponent<UIWidget>();
		return widget == null || widget.enabled;
	}

	private static bool binds(EventDelegate click, string argument, bool unbound)
	{
		EventDelegate.Parameter[] parameters = click.parameters;
		if (parameters.Length == 0)
		{
			// A method without a parameter is told apart from its like by the name of what it calls on.
			return (argument == null || argument == click.target.name) && !unbound;
		}
		if (unbound)
		{
			return parameters.Length == 1 && parameters[0].value == null;
		}
		return parameters[0].value != null && (argument == null || Convert.ToString(parameters[0].value, CultureInfo.InvariantCulture) == argument);
	}

	private static string calls(UIButton button)
	{
		string calls = "";
		for (int i = 0; i < button.onClick.Count; i++)
		{
			EventDelegate click = button.onClick[i];
			EventDelegate.Parameter[] parameters = click.parameters;
			calls += (i > 0 ? "," : "") + click.methodName + (parameters.Length > 0 && parameters[0].value != null ? " " + Convert.ToString(parameters[0].value, CultureInfo.InvariantCulture) : parameters.Length == 0 && click.target != null ? " " + click.target.name : "");
		}
		return calls == "" ? "(no onClick)" : calls;
	}

	private static string format(float value)
	{
		return value.ToString("0.#", CultureInfo.InvariantCulture);
	}
}
