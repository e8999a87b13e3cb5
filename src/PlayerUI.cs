/*
 * Shows one player's score bar. Once AssignPlayer sets the data, each frame writes the floored
 * score and stretches a tinted bar in proportion to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerUI : MonoBehaviour {

	[SerializeField]
	private Transform _playerColorScaler;

	[SerializeField]
	private Text _scoreText;

	[SerializeField]
	private Text _nameText;

	private PlayerData _data;

	[SerializeField]
	private float _maxScore = 10000.0f;

	public void AssignPlayer (PlayerData data) {
		_data = data;
		_nameText.text = data.PlayerName;

		Color uiColor = data.Color;
		uiColor.a = 0.7f;

		_playerColorScaler.GetComponent <Image> ().color = uiColor;
	}

	private void Update () {
		SetScore (_data.Score);
	}

	private void SetScore (float score) {
		int score_i = Mathf.FloorToInt (score);
		_scoreText.text = score_i.ToString ();

		// A score of 2500 against the default maximum of 10000 gives a width of 0.25; higher
		// scores stay at 1.
		float normalized = Mathf.Clamp01 (score/_maxScore);

		Vector3 newScale = _playerColorScaler.localScale;
		newScale.x = normalized;
		_playerColorScaler.localScale = newScale;
	}


}
