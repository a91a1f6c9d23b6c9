/*
 * PlayMaker action that gets JSON and pulls one value out of it. With justJson off, OnEnter starts
 * the urlGet coroutine, which sends a GET to urlVal plus codeRoom with app id, version, UTC date
 * and an MD5 code in headers. With justJson on, jsonGet parses urlVal itself as JSON text. Both
 * then walk the parsed tree by textParse and then textParse1 to textParse4, stopping before the
 * first empty key, and write the node found into result, resultArray and resultString. The action
 * stays active until one of these paths calls Finish.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Networking;
using Scripts.ConditionalExpression;
using System;
using System.Text;
using System.Security.Cryptography;
using SimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Shows in PlayMaker's action browser under this category string exactly as written.
	/// </summary>
	[ActionCategory("servuce")]
	public class getServiceJustList : FsmStateAction
	{
		/// <summary>
		/// Base URL in request mode, or the whole JSON text when justJson is set.
		/// </summary>
		public FsmString urlVal;
		/// <summary>
		/// Appended to urlVal with no separator to form the request URL.
		/// </summary>
		public FsmString codeRoom;
		/// <summary>
		/// Top-level key; it is always used, even when empty.
		/// </summary>
		public FsmString textParse;
		/// <summary>
		/// Second-level key; if it is empty the walk stops at textParse and textParse2 to
		/// textParse4 are ignored, and the same holds for each later key in turn.
		/// </summary>
		public FsmString textParse1;
		public FsmString textParse2;
		public FsmString textParse3;
		public FsmString textParse4;
		/// <summary>
		/// Receives the node's string value when the node is a JSON string; left unchanged
		/// otherwise.
		/// </summary>
		public FsmString result;
		/// <summary>
		/// Receives the found node's JSON text on each completed walk, whether the node is a string
		/// or not.
		/// </summary>
		public FsmString resultString;
		public FsmString[] pasreText;

		/// <summary>
		/// Receives the children of a non-string node; left unchanged when the node is a string.
		/// </summary>
		[UIHint(UIHint.Variable)]
		[Tooltip("The Array Variable to use.")]
		public FsmArray resultArray;

		string[] tempArray;
		string jsonresult;
		string oldValue;
		/// <summary>
		/// Upper-cases only result; resultArray and resultString keep the original case.
		/// </summary>
		public bool isUpper;
		/// <summary>
		/// Selects jsonGet, which parses urlVal directly, instead of the web request.
		/// </summary>
		public bool justJson;

		/// <summary>
		/// Hex MD5 of the UTF-8 bytes of the input. Each byte becomes lowercase hex padded to two
		/// digits, so byte 10 gives "0a" rather than "a". The 16 hash bytes give 32 characters, so
		/// the final PadLeft never adds anything.
		/// </summary>
		public string Md5Sum(string strToEncrypt)
		{
			UTF8Encoding ue = new UTF8Encoding();
			byte[] bytes = ue.GetBytes(strToEncrypt);

			// hash bytes
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			byte[] hashBytes = md5.ComputeHash(bytes);

			// Convert the hash bytes to a string (base 16)
			string hashString = "";

			for (int i = 0; i < hashBytes.Length; i++)
			{
				hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
			}

			return hashString.PadLeft(32, '0');
		}

		/// <summary>
		/// Picks the mode on each state entry; request mode returns at once and finishes later from
		/// the coroutine.
		/// </summary>
		public override void OnEnter()
		{

			if (!justJson)
			{
				// The coroutine runs on the FSM's owner; the state stays in this action until
				// urlGet calls Finish.
				StartCoroutine(urlGet());
			}
			else
			{
				jsonGet();
			}


		}




		IEnumerator urlGet()
		{

			if (!string.IsNullOrEmpty(urlVal.Value))
			{

				string pid = Application.identifier;
				// Two-digit day, two-digit month and four-digit year in UTC, so this header and
				// the hash change at UTC midnight rather than local midnight.
				string timezone = System.DateTime.UtcNow.ToString("ddMMyyyy");
				string version = Application.version;
				string salt = "$SALT_PLACEHOLDER";

				// Hashes id, version and date, each followed by the salt. The same three
				// values are also sent below as appid, sversion and timezone headers.
				string lfcode = Md5Sum(pid + salt + version + salt + timezone + salt);

				UnityWebRequest www = UnityWebRequest.Get(urlVal.Value + codeRoom.Value);
				www.SetRequestHeader("Content-Type", "application/json");
				www.SetRequestHeader("appid", pid);
				www.SetRequestHeader("timezone", timezone);
				www.SetRequestHeader("sversion", version);
				www.SetRequestHeader("lfcode", lfcode);

				// Suspends the coroutine until the request completes.
				yield return www.Send();


				// Only transport failures stop here; a reply with an HTTP error status still has
				// its body parsed below.
				if (www.isNetworkError)
				{
					Debug.Log(www.error);
					Finish();
				}
				else
				{
					try
					{
						jsonresult = www.downloadHandler.text;
						JSONNode jsonFire = JSON.Parse(jsonresult);
						// When parsing yields null, the action ends with all outputs unchanged.
						if (jsonFire == null)
						{
							Finish();
						}
						else
						{
							// The first empty key sets the depth. For example, textParse "data",
							// textParse1 "items" and textParse2 empty reads
							// jsonFire["data"]["items"]; textParse3 and textParse4 are then
							// ignored even if set.
							if (string.IsNullOrEmpty(textParse1.Value))
							{
								// A string node goes to result. Any other node has each child, by
								// position, written as its JSON text via ToString into
								// resultArray.
								if (jsonFire[textParse.Value].IsString)
								{
									if (!isUpper)
									{
										result.Value = jsonFire[textParse.Value].Value;
									}
									else
									{
										result.Value = jsonFire[textParse.Value].Value.ToUpper();
									}
								}
								else
								{
									// The array is replaced, not appended to, so earlier contents
									// are lost; its size is the node's child count.
									resultArray.Values = new string[jsonFire[textParse.Value].Count];
									for (int se = 0; se < jsonFire[textParse.Value].Count; se++)
									{
										resultArray.Values[se] = jsonFire[textParse.Value][se].ToString();
									}
								}

								// Set for string and non-string nodes alike.
								resultString.Value = jsonFire[textParse.Value].ToString();
							}
							else if (string.IsNullOrEmpty(textParse2.Value))
							{
								if (jsonFire[textParse.Value][textParse1.Value].IsString)
								{
									if (!isUpper)
									{
										result.Value = jsonFire[textParse.Value][textParse1.Value].Value;
									}
									else
									{
										result.Value = jsonFire[textParse.Value][textParse1.Value].Value.ToUpper();
									}
								}
								else
								{
									resultArray.Values = new string[jsonFire[textParse.Value][textParse1.Value].Count];
									for (int se = 0; se < jsonFire[textParse.Value][textParse1.Value].Count; se++)
									{
										resultArray.Values[se] = jsonFire[textParse.Value][textParse1.Value][se].ToString();
									}
								}

								resultString.Value = jsonFire[textParse.Value][textParse1.Value].ToString();
							}
							else if (string.IsNullOrEmpty(textParse3.Value))
							{
								if (jsonFire[textParse.Value][textParse1.Value][textParse2.Value].IsString)
								{
									if (!isUpper)
									{
										result.Value = jsonFire[textParse.Value][textParse1.Value][textParse2.Value].Value;
									}
									else
									{
										result.Value = jsonFire[textParse.Value][textParse1.Value][textParse2.Value].Value.ToUpper();
									}
								}
								else
								{
									resultArray.Values = new string[jsonFire[textParse.Value][textParse1.Value][textParse2.Value].Count];
									for (int se = 0; se < jsonFire[textParse.Value][textParse1.Value][textParse2.Value].Count; se++)
									{
										resultArray.Values[se] = jsonFire[textParse.Value][textParse1.Value][textParse2.Value][se].ToString();
									}
								}

								resultString.Value = jsonFire[textParse.Value][textParse1.Value][textParse2.Value].ToString();
							}
							else if (string.IsNullOrEmpty(textParse4.Value))
							{
								if (jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value].IsString)
								{
									if (!isUpper)
									{
										result.Value = jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value].Value;
									}
									else
									{
										result.Value = jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value].Value.ToUpper();
									}
								}
								else
								{
									resultArray.Values = new string[jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value].Count];
									for (int se = 0; se < jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value].Count; se++)
									{
										resultArray.Values[se] = jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value][se].ToString();
									}
								}

								resultString.Value = jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value].ToString();
							}
							else
							{
								// All four extra keys are set: five levels, the deepest this
								// action reads.
								if (jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value][textParse4.Value].IsString)
								{
									if (!isUpper)
									{
										result.Value = jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value][textParse4.Value].Value;
									}
									else
									{
										result.Value = jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value][textParse4.Value].Value.ToUpper();
									}
								}
								else
								{
									resultArray.Values = new string[jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value][textParse4.Value].Count];
									for (int se = 0; se < jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value][textParse4.Value].Count; se++)
									{
										resultArray.Values[se] = jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value][textParse4.Value][se].ToString();
									}
								}

								resultString.Value = jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value][textParse4.Value].ToString();
							}




							// Reached only after the outputs for the chosen depth are written.
							Finish();

						}


					}

					catch
					{
						Finish();
					}



				}

				// Runs after Finish on both response paths, releasing the request.
				www.Dispose();
			}
			else
			{
				// With no URL, the action ends without sending anything.
				Finish();
			}

		}


		/// <summary>
		/// Synchronous counterpart of urlGet: the same key walk and outputs, but over urlVal's own
		/// text and with no request.
		/// </summary>
		void jsonGet()
		{
			jsonresult = urlVal.Value;
			try
			{
				JSONNode jsonFire = JSON.Parse(jsonresult);
				if (jsonFire == null)
				{
					Finish();
				}
				else
				{

					if (string.IsNullOrEmpty(textParse1.Value))
					{

						if (jsonFire[textParse.Value].IsString)
						{
							if (!isUpper)
							{
								result.Value = jsonFire[textParse.Value].Value;
							}
							else
							{
								result.Value = jsonFire[textParse.Value].Value.ToUpper();
							}
						}
						else
						{
							resultArray.Values = new string[jsonFire[textParse.Value].Count];
							for (int se = 0; se < jsonFire[textParse.Value].Count; se++)
							{
								resultArray.Values[se] = jsonFire[textParse.Value][se].ToString();
							}
						}

						resultString.Value = jsonFire[textParse.Value].ToString();
					}
					else if(string.IsNullOrEmpty(textParse2.Value))
					{
						if (jsonFire[textParse.Value][textParse1.Value].IsString)
						{
							if (!isUpper)
							{
								result.Value = jsonFire[textParse.Value][textParse1.Value].Value;
							}
							else
							{
								result.Value = jsonFire[textParse.Value][textParse1.Value].Value.ToUpper();
							}
						}
						else
						{
							resultArray.Values = new string[jsonFire[textParse.Value][textParse1.Value].Count];
							for (int se = 0; se < jsonFire[textParse.Value][textParse1.Value].Count; se++)
							{
								resultArray.Values[se] = jsonFire[textParse.Value][textParse1.Value][se].ToString();
							}
						}

						resultString.Value = jsonFire[textParse.Value][textParse1.Value].ToString();
					}
					else if(string.IsNullOrEmpty(textParse3.Value))
					{
						if (jsonFire[textParse.Value][textParse1.Value][textParse2.Value].IsString)
						{
							if (!isUpper)
							{
								result.Value = jsonFire[textParse.Value][textParse1.Value][textParse2.Value].Value;
							}
							else
							{
								result.Value = jsonFire[textParse.Value][textParse1.Value][textParse2.Value].Value.ToUpper();
							}
						}
						else
						{
							resultArray.Values = new string[jsonFire[textParse.Value][textParse1.Value][textParse2.Value].Count];
							for (int se = 0; se < jsonFire[textParse.Value][textParse1.Value][textParse2.Value].Count; se++)
							{
								resultArray.Values[se] = jsonFire[textParse.Value][textParse1.Value][textParse2.Value][se].ToString();
							}
						}

						resultString.Value = jsonFire[textParse.Value][textParse1.Value][textParse2.Value].ToString();
					}
					else if (string.IsNullOrEmpty(textParse4.Value))
					{
						if (jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value].IsString)
						{
							if (!isUpper)
							{
								result.Value = jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value].Value;
							}
							else
							{
								result.Value = jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value].Value.ToUpper();
							}
						}
						else
						{
							resultArray.Values = new string[jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value].Count];
							for (int se = 0; se < jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value].Count; se++)
							{
								resultArray.Values[se] = jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value][se].ToString();
							}
						}

						resultString.Value = jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value].ToString();
					}
					else
					{
						if (jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value][textParse4.Value].IsString)
						{
							if (!isUpper)
							{
								result.Value = jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value][textParse4.Value].Value;
							}
							else
							{
								result.Value = jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value][textParse4.Value].Value.ToUpper();
							}
						}
						else
						{
							resultArray.Values = new string[jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value][textParse4.Value].Count];
							for (int se = 0; se < jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value][textParse4.Value].Count; se++)
							{
								resultArray.Values[se] = jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value][textParse4.Value][se].ToString();
							}
						}

						resultString.Value = jsonFire[textParse.Value][textParse1.Value][textParse2.Value][textParse3.Value][textParse4.Value].ToString();
					}

					}
				}
			catch
			{

			}
			// Runs after the try/catch whatever happened, so exceptions are swallowed and the
			// action still ends.
			Finish();
		}
	}





}
