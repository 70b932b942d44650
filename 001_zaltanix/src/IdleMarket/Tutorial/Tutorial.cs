/*
 * Serializable progress record for one tutorial, counted as completed once the last completed step
 * reaches the step count.
 */
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace Zaltanix.IdleMarket.Tutorial
{
	[Serializable]
	public class Tutorial
	{
		public ETutorial Id;
		public int Steps;

		[ShowInInspector]
		[ReadOnly]
		public int LastCompletedStep;

		[HideInInspector]
		public string ProgressId => Id.ToString();
		[ShowInInspector]
		[ReadOnly]
		public bool IsCompleted => LastCompletedStep >= Steps;
	}
}
