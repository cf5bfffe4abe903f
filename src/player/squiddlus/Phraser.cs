/*
 * Builds a static lookup from bracketed tokens such as "[hi]" to arrays of interchangeable words
 * and short phrases. Nothing is filled until Init runs, so the public dictionary stays null until
 * then. Each token constant doubles as the dictionary key for its own list. Callers can read any
 * entry's array and choose one alternative from it.
 */
using System.Collections.Generic;

namespace CharlieWin.player.squiddlus
{
	/// <summary>
	/// Holds only static members and is never instantiated by the code shown; all of its state
	/// lives in the phrase dictionary.
	/// </summary>
	public class Phraser
	{
		/// <summary>
		/// Each constant is both a bracketed placeholder string and the key under which Init stores
		/// that token's alternatives, so renaming a value changes which key Init writes to.
		/// </summary>
		public const string NAME = "[name]";
		public const string AWESOME = "[awesome]";
		public const string AWFUL = "[awful]";
		public const string LOVED = "[loved]";
		public const string ALBUM = "[album]";
		public const string SONG = "[song]";
		public const string FLIP_OUT = "[flipout]";
		public const string BEAT_UP = "[beatup]";
		public const string BEATING_UP = "[beatingup]";
		public const string BOSS = "[boss]";
		public const string ROCK = "[rock]";
		public const string YOU = "[you]";
		public const string YOURE = "[youre]";
		public const string LOVE = "[love]";
		public const string STUFFMUSIC = "[stuffmusic]";
		public const string YOUR = "[your]";
		public const string HI = "[hi]";
		public const string TIME_AGO = "[timeago]";
		public const string EXCLAIM = "[exclaim]";
		public const string VOCALS = "[vocals]";
		public const string GUITAR = "[guitar]";
		public const string BASS = "[bass]";
		public const string DRUMS = "[drums]";
		public const string BADDIES = "[baddy]";

		/// <summary>
		/// Null until Init is called, and public and writable, so any code can replace or edit
		/// entries after Init.
		/// </summary>
		public static Dictionary<string, string[]> phrase;

		/// <summary>
		/// Allocates a fresh dictionary on every call, so calling Init again discards any edits
		/// made to the previous one. It fills one array per token constant, and none of the arrays
		/// is empty.
		/// </summary>
		public static void Init()
		{
			phrase = new Dictionary<string, string[]>();
			phrase[NAME] = new string[] { "@CharlieMurder", "@LesterDeth", "@TommyHomicide", "@TheRexecutioner", "@Skelekitten" };
			phrase[AWESOME] = new string[] { "killer", "awesome", "kickinrad", "rad", "amazing", "inspiring", "kickass", "K1LLER", "freaking amazing" };
			phrase[AWFUL] = new string[] { "terrible", "awful", "AWFUL" };
			phrase[LOVED] = new string[] { "loved", "was amazed by" };
			phrase[ALBUM] = new string[] { "punk rock apocalypse", "PUNK ROCK APOCALYPSE", "Punk Rawk Apocalyps" };
			phrase[SONG] = new string[] { "death dealing metal matilda", "rock n roll clusterbomb", "mneumonic atomic", "I VOTE 4 CHAOS", "i vote for chaos", "when i save the world" };
			phrase[FLIP_OUT] = new string[] { "flip out", "go crazy", "break stuff" };
			phrase[BEAT_UP] = new string[] { "beat up", "kick the crap out of", "knock out", "kill", "beat the crap out of" };
			phrase[BEATING_UP] = new string[] { "beating up", "kicking the crap out of", "KILLING", "beating the crap out of" };
			phrase[BOSS] = new string[] { "boss" };
			phrase[ROCK] = new string[] { "rock", "rule", "ROCK", "EXPLODE MAH WORLD" };
			phrase[YOU] = new string[] { "you", "u" };
			phrase[YOUR] = new string[] { "your", "ur" };
			// The alternatives here overlap with other tokens ("ur" and "your" also appear under
			// YOUR), so a token's list need not be distinct from other lists.
			phrase[YOURE] = new string[] { "you r", "you are", "you're", "ur", "your" };
			phrase[LOVE] = new string[] { "love", "LOVE", "am in LOVE with", "m crazy bout", "flip out over" };
			phrase[STUFFMUSIC] = new string[] { "stuff", "music", "awesome music", "AWESOME music" };
			phrase[HI] = new string[] { "hi", "HI", "HEY", "hey", "HAY", "yo", "OY", "oy" };
			phrase[TIME_AGO] = new string[] { "last night", "last week", "the other day", "a couple weeks ago" };
			phrase[EXCLAIM] = new string[] { "!!", "!", "!!1", "! XD", "! LOL!", "...XD", " :)" };
			phrase[VOCALS] = new string[] { "vox", "vocals", "singing" };
			phrase[GUITAR] = new string[] { "guitar", "thrashing" };
			phrase[BASS] = new string[] { "bass" };
			phrase[DRUMS] = new string[] { "drums", "drumming" };
			phrase[BADDIES] = new string[] { "bad dudes", "zombies", "zombies or something", "bad guys", "badass zombies", "scary things", "scary ass zombies" };
		}
	}
}
