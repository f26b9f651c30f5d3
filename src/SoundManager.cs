using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System;

/// <summary>Manages game music and SFX</summary>
public class SoundManager : MonoBehaviour {
	public static SoundManager instance;
	public Dictionary<string, AudioSource> sfx = new Dictionary<string, AudioSource>();
	public Dictionary<string, GameObject> audioCollections = new Dictionary<string, GameObject>();
	public bool playSounds = true;
	
	private void Awake() {
		AudioSource[] allSources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
		foreach(AudioSource source in allSources) {
			// Sources that have a parent belong to a collection and are handled below.
			if(source.gameObject.GetComponent<Transform>().parent != null) {
				continue;
			}
			
			// Default case is an audio source that isn't the child of an audio collection object.
			string sourceName = source.gameObject.name;
			Regex rgx = new Regex("AudioSource$");
			// "ClickAudioSource" is stored as "Click". A later source with the same name replaces
			// the earlier one.
			sourceName = rgx.Replace(sourceName, string.Empty);
			sfx[sourceName] = source;
		}
		
		// Collections are found by tag, and the "AudioCollection" suffix is removed the same way.
		GameObject[] audioCollectionObjs = GameObject.FindGameObjectsWithTag("Audio Collection");
		foreach(GameObject audioCollObj in audioCollectionObjs) {
			string objName = audioCollObj.name;
			Regex rgx = new Regex("AudioCollection$");
			objName = rgx.Replace(objName, string.Empty);
			audioCollections[objName] = audioCollObj;
		}
		
		// The instance is set only after both maps are filled, so any caller that reaches it finds
		// them complete.
		instance = this;
	}
	
	/// <summary>Play a game sound</summary>
	/// <param name="soundName">The name of the audio player object, in the hierarchy.</param>
	public void playSound(string soundName) {
		if(!playSounds) {
			return;
		}
		if(!sfx.ContainsKey(soundName)) {
			// The mute check comes first, so muted calls never throw for an unknown name.
			throw new UnityException("Unknown sound: " + soundName);
		}
		
		sfx[soundName].Play();
	}
	
	/// <summary>Play a random audio clip, from a childless collection object in the audio player hierarchy</summary>
	/// <param name="collection">The name of the collection object, in the audio hierarchy</param>
	public void playRandomCollectionSound(string collection) {
		if(!playSounds) {
			return;
		}
		if(!audioCollections.ContainsKey(collection)) {
			throw new UnityException("Unknown audio collection: " + collection);
		}
		
		List<AudioSource> sources = new List<AudioSource>();
		foreach(Transform childTrans in audioCollections[collection].GetComponent<Transform>()) {
			// Each child should hold an AudioSource; a child without one adds null, and playing it
			// would throw.
			sources.Add(childTrans.GetComponent<AudioSource>());
		}
		if(sources.Count == 0) {
			throw new UnityException("No sounds found in collection " + collection);
		}
		
		// Shuffling and taking the first is a uniform random pick.
		sources.Shuffle();
		sources[0].Play();
		Logging.Log("Playing random sound from collection: " + sources[0].gameObject.name);
	}
}
