/*
 * Loads a fixed list of system text bundles one after another through SystemTextUtility, then
 * calls finishCallback. BeginChecker returns an IEnumerator, so the caller runs it as a coroutine
 * that yields frames while each load is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DownloadSystemTextChecker
{

	//ワープロで打ち間違いゼロ！
	//でも、どうせスタッフはプログラムなので
	//これで文字列のコピペミスが減る
	private static readonly string[] CheckList = 
	{
		"DLCommonJson",
		"InquiryTextJson",
		"TipsCommonTextJson",
		"TipsBattleCommonTextJson",
		"TipsBattleStageTextJson",
		"LoginBonusJson"
	};

	public static IEnumerator BeginChecker(Action finishCallback)
	{
		Console.LogWarning("@@@Begin Checker >>>",true);

		if (CheckList.Length > 0) 
		{
			int index = 0;
			bool isLoadFinish = false;
			while(index < CheckList.Length)
			{
				isLoadFinish = false;
				Console.LogWarningFormat("Download>>>{0} ",CheckList[index]);
				SystemTextUtility.LoadBundle(CheckList[index],
				                             ()=>
				                             {
					isLoadFinish = true;
				});

				// The next bundle starts only after the previous load's callback sets
				// isLoadFinish, so loads never overlap. A load that never calls back leaves the
				// coroutine waiting here.
				while(!isLoadFinish)
				{
					yield return null;
				}
				index++;
			}
		}

		Console.LogWarning("@@@<<< End Checker",true);

		if (finishCallback != null) 
		{
			finishCallback();
		}
	}

	/// <summary>
	/// Logs every key and value returned by SystemTextUtility.DuplicateAppendDictionary.
	/// </summary>
	private static void Dump()
	{
		Dictionary<string,string> dic = SystemTextUtility.DuplicateAppendDictionary();
		foreach(KeyValuePair<string,string> kv in dic)
		{
			Console.LogFormat("Key:{0}\nValue:{1}",kv.Key,kv.Value);
		}
	}
}
