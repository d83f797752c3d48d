/*
 * Plays a scripted two-speaker dialogue between the current world's boss and the cat before a
 * battle, typing each line out one character at a time. Start fills in the boss name and spawns
 * its portrait, and tweenComplete starts the typing. Update then steps through the conversation
 * picked by world and scene, and OnClose tweens both panels out, starts the battle and destroys
 * this object. The static tables are shared by every instance and indexed by world number minus
 * one.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossTalkController : MonoBehaviour
{
		public GameObject bossUI;
		public GameObject catUI; 
		public GameObject bossName;
		public GameObject bossTalk;
		public GameObject catTalk;
		public GameObject closeBtn;
		public GameObject goonBtn;

		//=====================================================================
		static List<string> bossNames = new List<string>(){"哼哼猪", "小幺鸡", "萌萌兔", "羊驼驼", "猩老大"};

		/// <summary>
		/// Prefab names under gui/, picked by the world's bossIndex rather than by the world
		/// number.
		/// </summary>
		static List<string> bossText = new List<string>(){"bosszhu", "bossji", "bosstuzi", "bossyang", "bosshouzi"};

		/// <summary>
		/// Each inner list is one conversation; even positions are spoken by the boss and odd
		/// positions by the cat, and the same holds for every world's table below.
		/// </summary>
		static List<List<string> > oneTalks = new List<List<string> >(){
            new List<string>(){ "我的切菜技术天下第一！", "请教我切菜吧~", "那要先看看你的天赋如何了！" },
            new List<string>() { "不错，你已经通过了最初的考验~", "马马虎虎啦~", "那我就收你为徒好了！", "谢谢师父~" },
            new List<string>(){ "接下来教你我的16种刀法~", "我会认真学的！", "一定要整齐划一，干净利落！" },
            new List<string>(){ "你学的很快嘛~", "师父教的好~", "最后就要提高速度了~", "我会跟上您的节奏的~"}
        };

		static List<List<string> > twoTalks = new List<List<string> >(){
            new List<string>(){ "我是制作三明治的大师！", "可以教教我吗？O(∩_∩)O", "那就跟上我的节奏！"},
            new List<string>(){ "不错不错，你很有天赋！", "谢谢夸奖！", "别得意哦！接下来会更难哦！", "我准备好了！"},
            new List<string>() { "你已经掌握了大半了，继续努力！", "我会加油的！", "张大眼睛仔细看！"},
            new List<string>(){ "最后就是三明治的终极奥义了！", "期待已久了~", "能不能领会就要看你的资质了！", "come on！"}      
        };
		static List<List<string> > threeTalks = new List<List<string> >(){
            new List<string>() { "我掌握着上百种胡萝卜料理的制法！", "可以传授给我吗~", "那先帮我收集胡萝卜吧", "好的好的~"},
            new List<string>(){ "远远不够！再去挑选！", "到底需要多少…", "优质的食材是一切的基础！", "哦哦~"},
            new List<string>(){ "你你还没有找到最优质的胡萝卜！", "到底要怎么找呢？", "好胡萝卜一定要肉厚，心小，短只"},
            new List<string>(){ "嗯，很好，接下来我就把制作方法传授给你", "太棒了~", "跟着我一起学吧", "好！"}
        };
		static List<List<string> > fourTalks = new List<List<string> >(){
			new List<string>(){ "我这里有世界上最好吃的玉米！", "可以给我一些吗？", "去我的田地里找吧，但是不要伤害我的瓢虫。", "好~"},
			new List<string>(){
					"我的瓢虫就是我的宝贝！",
					"真是个瓢虫控啊…",
					"瓢虫可是活农药啊！"
			},
			new List<string>(){
				"我的玉米如何？",
				"怎么这么好吃！",
				"因为我用了特质金坷垃~",
				"好厉害！"
			},
			new List<string>(){
				"我这里还有传说中的黄金嫩玉米哦~",
				"在哪里在哪里？",
				"能不能找到就要看你的运气了~"
			}
		};
		static List<List<string> > fiveTalks = new List<List<string> >(){
			new List<string>(){
				"我要制作毛豆饼干！可是没有豆子了…",
				"我可以跟您学习吗？",
				"那就去给我找豆子来！",
				"我这就去~"
			},
			new List<string>(){
				"接下来我要制作墨西哥式豆子沙拉！",
				"听起来很美味~",
				"还愣着干嘛？快去拿豆子来！",
				"好好好…"
			},
			new List<string>(){
				"少年，想学萝卜干炒毛豆吗？",
				"好啊好啊！",
				"所以你懂的！",
				"我去找豆子了…"
			},
			new List<string>(){
				"我的看家本领是鸡榨豆子！",
				"好想学！",
				"快去给我找最好的豆子来！",
			}
		};

		//=====================================================================
		static List<List<List<string> > > talks = new List<List<List<string> > >(){
				oneTalks,
				twoTalks,
				threeTalks,
				fourTalks,
				fiveTalks
		};

		static List<int> oneScene = new List<int>(){ 3, 8, 16, 20 };
		static List<int> twoScene = new List<int>(){ 25, 30, 35, 40 };
		static List<int> threeScene = new List<int>(){ 45, 50, 55, 60 };
		static List<int> fourScene = new List<int>(){ 65, 70, 75, 80 };
		static List<int> fiveScene = new List<int>(){ 85, 90, 95, 100 };

		/// <summary>
		/// For each world, the four scene ids that open a conversation. The position of the current
		/// scene id picks the conversation: world 2 with SceneID 30 gives position 1 and so
		/// twoTalks[1]. The scene is expected to be one of the listed ids.
		/// </summary>
		public static List<List<int> > scenes = new List<List<int> >(){
				oneScene,
				twoScene,
				threeScene,
				fourScene,
				fiveScene
		};

		/// <summary>
		/// Position of the current line within the chosen conversation.
		/// </summary>
		private int talkIndex = 0;
		/// <summary>
		/// Update does nothing while this is false; tweenComplete sets it, and the end of the first
		/// line and OnClose clear it.
		/// </summary>
		private bool isTalking = false;
		/// <summary>
		/// Number of characters of the current line shown so far.
		/// </summary>
		private int labelIndex = 0;
		/// <summary>
		/// Seconds counted toward the next character; a negative value adds a pause before it.
		/// </summary>
		private double delayTime = 0;
	
		// Use this for initialization
		void Start ()
		{
			bossName.GetComponent<UILabel> ().text = bossNames [(int)UserModel.currentWorldMap - 1];				
	
			// bossIndex is 1-based, so one is taken off to index bossText.
			GameObject boss = ResourceManager.inst.InstantiatePrefab (
			 "gui/" + bossText[WorldMapDataManager.GetData ((int)UserModel.currentWorldMap).bossIndex - 1], bossUI.transform, null);
			boss.transform.localPosition = new Vector3 (10f, -18f, 0f);
			UIEventListener.Get (closeBtn).onClick = OnClose;
		}	

		void OnClose( GameObject button = null)
		{
			isTalking = false;
			// Both panels play their entry tweens backwards, and the battle start and destruction
			// wait for the cat's tween to finish.
			TweenPosition cur = bossUI.GetComponent<TweenPosition> ();
			cur.PlayReverse ();
			TweenPosition tp = catUI.GetComponent<TweenPosition> ();
			EventDelegate.Add(tp.onFinished, () =>
			{
				if(BattleLoader.instObj!=null)
				{
					BattleLoader.instObj.startBegin ();
				}
				DestroyObject(gameObject);
				
			});
			tp.PlayReverse ();
			
		}

		public void tweenComplete()
		{
			isTalking = true;
		}
	
		// Update is called once per frame
		void Update ()
		{
			if(isTalking)
			{
				//第几个场景
				int index = scenes[(int)UserModel.currentWorldMap - 1].IndexOf(MainController.SceneID);
				//说完了
				if(talkIndex >= talks[(int)UserModel.currentWorldMap - 1][index].Count)
				{
					OnClose();
					return;
				}

				delayTime += Time.deltaTime;
				
				// One character appears every 0.08 seconds. A 10-character line takes 11 ticks,
				// about 0.88 seconds, because the extra tick is the one that moves to the next
				// line.
				if(delayTime < 0.08)
					return;
				delayTime = 0;
				
				//是哪个人在说话
				GameObject label;
				if(talkIndex%2 == 0)
				{
					label = bossTalk;
				}
				else
				{
					label = catTalk;
				}
				//出字
				labelIndex ++;
				string text = talks[(int)UserModel.currentWorldMap - 1][index][talkIndex];
				//每句话说完了，下一句咯
				if(labelIndex > text.Length)
				{
					talkIndex ++;
					labelIndex = 0;
					if(talkIndex == 1)//如果有第一句话的话，是猫先说，所以tween猫的图片出来
					{
						isTalking = false;  //boss说完，猫的动画放着，猫说话时等动画完了在tweenComplete函数
						catUI.GetComponent<TweenPosition>().enabled = true;
					}
					else
					{
						delayTime = -0.5;  //让下一段话延时一下
					}
				}
				else
				{
					label.GetComponent<UILabel> ().text = text.Substring (0, labelIndex);
				}
			}
		}
}
