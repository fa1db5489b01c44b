/*
 * Plays a named animator state from its start. It runs a callback once that clip's length has
 * passed, which it finds by matching the clip name in the controller.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
public class AnimatorCallback : MonoBehaviour {

	private Animator _animator;
	private Action _callback;

	void Start () {
	}

	public void Play(string clipName, Action callback)
	{
		_animator = GetComponent<Animator> ();
		_callback = callback;
		StartCoroutine("playAnimationAsync",clipName);
	}
	IEnumerator playAnimationAsync(string clipName)
	{
		if (_animator != null)
		{
			_animator.Play (clipName, -1, 0);
			float playTime = 0;
			// If no clip has this name, playTime stays 0 and the wait is zero seconds.
			for (var i = 0; i < _animator.runtimeAnimatorController.animationClips .Length; ++i) {
				if (_animator.runtimeAnimatorController.animationClips [i].name == clipName) {
					playTime = _animator.runtimeAnimatorController.animationClips [i].length;
					break;
				}
			}
			yield return new WaitForSeconds(playTime);
		}
		_callback ();
	}
}
