// The scene and the prefabs, built in code since engine scenes are not written: every object and
// component that the scripts look up or fade, with the sizes and places that they read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Quatelix;
using UnityEngine;

public static class Scene
{
	// One object a line, indented one space a level: name, components, WxH size, @x,y place, off
	// for an object that starts inactive.
	private const string Stage = @"
Stage Canvas GraphicRaycaster 1136x640 @568,320
 Main Main
 PageAge PageAge
  Title Text
  ButtonCountry Button Image
   Text Text
  Birthdate Birthdate
   InputDay InputField Image @-150,0
    Placeholder Text
   InputMonth InputField Image @0,0
    Placeholder Text
   InputYear InputField Image @150,0
    Placeholder Text
  ButtonValid Button Image
   Text Text
  Error Text
  SelectList SelectList 600x540
   ScrollRect ScrollRectCustom ButtonCustom Image
    Content
   Item SelectListItem 600x60
    Text Text
   ButtonValid Button Image
   ButtonClose Button Image
 PagePreload PagePreload
  Buffer Image
  Error Text
 PageHome PageHome
  Title Image
  ScrollContent
  ButtonScrollLeft Button Image ButtonScale @-520,0
   Icon Image
  ButtonScrollRight Button Image ButtonScale @520,0
   Icon Image
  ButtonShare Button Image ButtonScale @0,-260
   Icon Image
 PageShare PageShare
  Container
   Title Text
   ButtonShareFacebook Button Image 100x100
   ButtonShareTwitter Button Image 100x100
   ButtonShareWeibo Button Image 100x100
  ButtonClose Button Image
 PageMode PageMode
  Title Text
  ButtonClose Button Image
  ButtonModeCardboard Button Image
   Text1 Text
   Text2 Text
  ButtonModeNormal Button Image
   Text1 Text
   Text2 Text
 PageTutorial PageTutorial
  TutoContent
  ButtonClose Button Image
  ButtonSkip Button Image
   Text Text
 PageVideo PageVideo
  Background Image
   Text Text
  ButtonScreen Button Image
  ButtonClose Button Image
  ControlContent Image
   ButtonTogglePlay Button Image off
    Text Text
   ButtonTogglePause Button Image
    Text Text
   ButtonVolumeOn Button Image
    Text Text
   ButtonVolumeOff Button Image off
    Text Text
   Timeline Slider
  ButtonA Button Image
  ButtonB Button Image
  ButtonC Button Image
   Text Text
 PageReplay PageReplay
  Title Text
  ButtonClose Button Image
  ButtonReplay Button Image
   Text Text
  ButtonShareFacebook Button Image 100x100
  ButtonShareTwitter Button Image 100x100
  ButtonShareWeibo Button Image 100x100
SphereVideo AudioSource AudioSource AudioSource MediaPlayerCtrl
Camera
 Camera_center Camera
 Camera_right Camera
 Camera_left Camera";

	/// <summary>
	/// The prefab specs are parsed like the stage, then taken out of the scene by
	/// Resources.Register, so only their copies run.
	/// </summary>
	private const string Media = @"
Media Media
 BackgroundContent
  Background RawImage
 Content
  Title1 Text
  Title2T Text
  Title2B Text
  DownloadContent MediaDownload
   ButtonDownload Button Image ButtonScale
    Text Text
    Back Image
    Icon Image
  ProgressContent MediaProgress
   ProgressTitle Text
   ProgressBar
    Total Image
    Current Image
  PlayContent MediaPlay
   ButtonPlay Button Image ButtonScale
    Back Image
    Icon Image
   ButtonDelete Button Image ButtonScale
    Text Text
    Icon Image
  DeleteContent MediaDelete
   DeleteTitle Text
   ButtonDeleteYes Button Image ButtonScale
    Back Image
    Icon Image
   ButtonDeleteNo Button Image ButtonScale
    Back Image
    Icon Image";

	private const string Tuto = @"
Tuto Tuto
 Icon Image
 Text1 Text
 Text2 Text";

	/// <summary>
	/// This table maps a component's short name in a spec to its type. It is gathered from the
	/// exported Component types of the assemblies holding GameObject, Text, Main and iTween, and
	/// where two types share a name the first one wins. A word in a spec with no entry here throws
	/// KeyNotFoundException while parsing.
	/// </summary>
	private static readonly Dictionary<string, Type> _types = new[] { typeof(GameObject), typeof(UnityEngine.UI.Text), typeof(Main), typeof(iTween) }
		.SelectMany(t => t.Assembly.GetExportedTypes()).Where(t => typeof(Component).IsAssignableFrom(t))
		.GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());

	public static void Build()
	{
		GameObject stage = Parse(Stage);
		// The Birthdate's three input fields are set by hand, since a spec line can add components
		// but cannot fill their references.
		Birthdate birthdate = stage.transform.Find("PageAge/Birthdate").GetComponent<Birthdate>();
		birthdate.inputDay = birthdate.transform.Find("InputDay").GetComponent<UnityEngine.UI.InputField>();
		birthdate.inputMonth = birthdate.transform.Find("InputMonth").GetComponent<UnityEngine.UI.InputField>();
		birthdate.inputYear = birthdate.transform.Find("InputYear").GetComponent<UnityEngine.UI.InputField>();
		// Each prefab's root is made by the GameObject constructor and so starts among the scene
		// roots. Register removes it and marks it out of the scene, so Frame never runs its
		// scripts and its objects report as inactive in the hierarchy.
		Resources.Register("Prefabs/Media", Parse(Media));
		Resources.Register("Prefabs/Tuto", Parse(Tuto));
	}

	/// <summary>Builds the objects of a spec and returns the first root.</summary>
	private static GameObject Parse(string spec)
	{
		var parents = new List<Transform>();
		GameObject first = null;
		foreach (string line in spec.Split('\n').Where(l => l.Trim().Length > 0))
		{
			// The depth is the number of leading spaces. Each line may be at most one level deeper
			// than the one before; a deeper jump would look for a parent that does not exist.
			int depth = line.Length - line.TrimStart(' ').Length;
			string[] words = line.Trim().Split(' ');
			GameObject gameObject = new GameObject(words[0]);
			if (depth > 0) gameObject.transform.SetParent(parents[depth - 1], false);
			// After trimming and adding, parents[d] is always the last object seen at depth d.
			// Take [Stage, Main, X] and then " PageAge" at depth 1: the list is cut to [Stage],
			// then PageAge is added.
			if (parents.Count > depth) parents.RemoveRange(depth, parents.Count - depth);
			parents.Add(gameObject.transform);
			// Only the first root is returned; the spec's other roots, SphereVideo and Camera,
			// stay in the scene through the constructor.
			first = first ?? gameObject;
			foreach (string word in words.Skip(1))
			{
				if (word == "off") gameObject.SetActive(false);
				else if (!word.StartsWith("@") && !char.IsDigit(word[0])) gameObject.AddComponent(_types[word]);
				else
				{
					// A word starting with a digit is a size, and one starting with @ is a place.
					// "1136x640" becomes sizeDelta (1136, 640), and "@-150,0" loses its @ and
					// becomes localPosition (-150, 0, 0).
					float[] numbers = word.TrimStart('@').Split('x', ',').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
					if (word.StartsWith("@")) gameObject.transform.localPosition = new Vector3(numbers[0], numbers[1], 0);
					else gameObject.transform.sizeDelta = new Vector2(numbers[0], numbers[1]);
				}
			}
		}
		return first;
	}
}
