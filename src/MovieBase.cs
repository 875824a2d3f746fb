/*
 * PlayMovie shows a full-screen movie on black, scaled to fit its aspect ratio; with cancelEnable
 * a touch cancels it, otherwise controls are hidden.
 */
using UnityEngine;

public class MovieBase : MonoBehaviour {
	
	protected void PlayMovie(string movieName, bool cancelEnable = true)
	{
		Debug.Log("==SKD PlayMovie 1111");
		if( cancelEnable ){
			Debug.Log("==SKD PlayMovie 2222");
			Handheld.PlayFullScreenMovie(movieName, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
		}else{
			Debug.Log("==SKD PlayMovie 3333");
			Handheld.PlayFullScreenMovie(movieName, Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFit);
		}
		Debug.Log("==SKD PlayMovie 4444");
	}
}
