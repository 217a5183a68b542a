/*
 * Measures how closely a typed search word matches any part of one fixed base word. It uses edit
 * distance with free start and end positions in the base word. Results are updated letter by
 * letter, so extending the previous search word costs only the new letters.
 */
using System;
using System.Linq;

namespace CalsaVel.Vegas.PluginManager.Details {
	public class RelativeLevenshteinDistance
	{
		private string _baseWord;
		private string _searchWord;
		private int[] _distances;
		private int _distance;

		public RelativeLevenshteinDistance(string baseWord) 
		{
			this._baseWord = baseWord.Trim().ToLower();

			Reset();
		}

		public int Calculate(string searchWord)
		{
			searchWord = searchWord.Trim().ToLower();

			// A search word that does not extend the previous one restarts from scratch.
			if (!searchWord.StartsWith(_searchWord))
			{
				Reset();
			}

			var newLetters = searchWord.Substring(_searchWord.Length);
			foreach (var letter in newLetters)
			{
				CalculateNextIteration(letter);
			}

			return _distance;
		}

		public int CurrentDistance => _distance;

		/// This is the Levenshtein algorithm, but the last iteration is 
		/// computed in "Streaming fashion" and only the minimum edit distance is kept.
		private void CalculateNextIteration(char c)
		{
			int activeDiagonal = this._searchWord.Length;

			_searchWord += c.ToString();

			int left = this._searchWord.Length;

			// For example, with base vegas and search ga, after g the row is 1,1,0,1,1 and after a
			// it is 2,2,1,0,1, so the distance is 0.
			int minimumDistance = int.MaxValue;
			for (var i = 0; i < _distances.Length; ++i)
			{
				var nextActiveDiagonal = _distances[i]; 

				_distances[i] = Math.Min(left + 1, Math.Min(_distances[i] + 1, activeDiagonal + (_baseWord[i] == c ? 0 : 1)));

				activeDiagonal = nextActiveDiagonal;
				left = _distances[i];
				
				minimumDistance = Math.Min(left, minimumDistance);
			}

			this._distance = minimumDistance;
		}

		private void Reset()
		{
			this._searchWord = string.Empty;
			// The zero-filled row lets a match start anywhere in the base word. An empty base word
			// leaves the minimum at int.MaxValue.
			this._distances = new int[_baseWord.Length];
			this._distance = 0;
		}
	}
}
