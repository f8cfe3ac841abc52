/*
 * Runs a branching conversation as a state machine keyed by integer ids. doDialogue takes an id,
 * records it in dstate, and for each id it knows it sets the line of text, a pose name for dc, and
 * the two buttons' labels and target ids. A button click feeds its stored target id back into
 * doDialogue. dtxt reveals each line word by word through coroutines and schedules the buttons to
 * scale in after the last word. Clicks are debounced for 0.6 seconds through readytoclick and
 * Invoke.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DemonDialogue : MonoBehaviour
{
	void Start()
	{
	}
	
	public BabbleController demonbabble;
	public DemonController dc;
	public CardSceneController csc;

	public Text txtbox;

	/// <summary>
	/// Fifty names that state 50 indexes with csc.demonask entries, so each entry used there must
	/// lie in 0..49.
	/// </summary>
	string[] allcardnames =
	{
	"Caraveezy",
	"Watrous",
	"Glennie",
	"Debuzzio",
	"Music",
	"Big Al",
	"Dorsizzy",
	"Max Tundra",
	"Glink",
	"Barty",
	"Ramadingdong",
	"G. Mizzie",
	"Slydey",
	"Musicstorm",
	"Franny",
	"Ruddy",
	"J.T.G.",
	"Melbie",
	"D.Y.O.",
	"Sackbut",
	"Glissie",
	"Babi",
	"Bass",
	"Treb",
	"Sergie",
	"Rimsky",
	"Holst",
	"Soos",
	"Artie",
	"T-Bone",
	"Triple J",
	"J.S.B.",
	"Slide",
	"Mussy",
	"D.D.",
	"Cards",
	"Glizzie",
	"Brass",
	"Chai-Chai",
	"Richie S.",
	"Baboon",
	"Mouthpiece",
	"Beethoven",
	"Iggs",
	"Trumpet",
	"Trazom",
	"Mozzie",
	"R.E.B.B.",
	"B.E.W.B.",
	"J.S. Two"};


	/// <summary>
	/// The phrase pools below are read through randomPhrase, which picks from a pool independently
	/// on each call, so the same phrase can come up twice in a row.
	/// </summary>
	string[] greetings =
	{
		"Greetings!",
		"Welcome!"
	};
	string[] returngreetings =
	{
		"Welcome back!",
		"Ah, you've returned!"
	};
	string[] denied =
	{
		"Oh... well, that's disappointing.",
		"Oh... this saddens me.",
		"Aw, shucks..."
	};
	string[] confirm_giving =
	{
		"Are you sure? No take-backsies?",
		"You're certain about this?",
		"Excellent! You're sure about this?",
		"Ah yes... just confirming, you're sure about this?",
		"Are you sure you want to do this?",
		"Really?"
	};
	string[] gave_cards =
	{
		"Excellent... here we go...",
		"Yes... You shall not regret this...",
		"You have my gratitude. And here we go...",
		"Amazing. I shall perform my Magicks immediately!"
	};

	string[] back_after_buying_sacks =
	{
		"Ah, hello again. There's still more I can do for you...",
		"Greetings! Let's continue our dance, shall we?",
		"It's good to see you again. Let's continue our work!",
		"Howdy! You're looking good! Let's keep working, shall we?",
		"I still have more Magick to perform! And that Magick requires Tromboner Cards!",
		"You are on your way to becoming the Trombone Champ. But there's still more to do...",
		"Howdy friend... let's see where we left off...",
		"Yep, I'm still here! Which means I need more cards...",
	};

	string[] endgame_intro =
	{
		"Howdy. Unfortunately, there is no more Magick I can perform for you...",
		"Greetings! Our time together has been great, but it has reached an end.",
		"Howdy! Sadly, there's nothing else I can create for you."
	};

	string[] endgame_hintintro =
	{
		"Maybe I can give you a hint...",
		"Well... here's a hint for you...",
		"Let me think of a hint..."
	};
	string[] endgame_hint =
	{
		"Two Baboons!",
		"Set The Baboons!",
		"Power Up With Glizzies!"
	};

	string[] postgame_intro =
	{
		"Oh! It's you again!",
		"Oh! You're back?",
		"Oh... you again!",
		"Oh... it's the Trombone Champ!",
		"Oh hey... it's you!",
		"Huh! You're back again!"
	};
	string[] postgame_body =
	{
		"You won! It's over. Please refrain from clicking the Chaos Candle.",
		"You've seen everything there is to see. For now, at least...",
		"You don't need to click the Chaos Candle any more. But thank you for thinking of me!",
		"I can't help you with anything else! All done! See ya!"
	};

	/// <summary>
	/// Holds the last id passed to doDialogue and starts at 1; nothing in this class reads it back.
	/// </summary>
	public int dstate = 1;

	/// <summary>
	/// Collects the words revealed so far by addWord; dtxt empties it at the start of each new
	/// line.
	/// </summary>
	private string fulld = "";

	/// <summary>
	/// Entry point for outside callers; it reaches the same path as a button click but skips the
	/// debounce and the click sound.
	/// </summary>
	public void startDiag(int startpoint)
	{
		doDialogue(startpoint);
	}

	public Text btntext1;
	public Text btntext2;

	string randomPhrase(string[] phrasearray)
	{
		
		// The int overload of Random.Range excludes its maximum, so a pool of 3 yields 0, 1 or 2,
		// and FloorToInt leaves that unchanged. The pool must not be empty, since Range(0,0)
		// returns 0, which an empty array cannot index.
		int rando = Mathf.FloorToInt(UnityEngine.Random.Range(0,phrasearray.Length));
		
		string chosenPhrase = phrasearray[rando];

		return chosenPhrase;
	}

	public void initiateDemonDialogue()
	{
		dc.doPose("evil");
		txtbox.text = "";
		// Empty labels make btns deactivate both buttons; the target ids of 0 are never reached
		// while the buttons are inactive.
		btns("","",0,0);
	}

	/// <summary>
	/// Every call first records the id, calls csc.popDemonBody and shrinks the buttons. An id with
	/// no matching branch sets no text and leaves the buttons shrunk, because showBtns only starts
	/// from inside dtxt.
	/// </summary>
	void doDialogue(int diagnumber)
	{
		dstate = diagnumber;
		csc.popDemonBody();
		// Shrinking here is what lets showBtns scale the buttons back in. Branches 999 and 9999
		// never call dtxt, so their buttons stay shrunk.
		hideBtns();
		
		if (diagnumber == 999)
		{
			txtbox.text = "";
			csc.hideDemonCanvas();
		}
		else if (diagnumber == 9999)
		{
			txtbox.text = "";
			csc.giveDemonCards();
			csc.switchDemonAsk();
			csc.doSummonAnim();
		}
		else
		if (diagnumber == 1)
		{
			dc.doPose("happy");
			dtxt("Greetings, noble Tromboner! Thank you for summoning me!");
			// An empty first label hides button 1, so the pattern btns("", "...", 0, next) turns a
			// line into a single continue step that only the second button can take.
			btns("", "...", 0, 7984626);
		}
		else if (diagnumber == 7984626)
		{
			dc.doPose("thinking");
			dtxt("My name is... well... maybe some things are best kept secret for now.");
			btns("", "...", 0, 879512);
		}
		else if (diagnumber == 879512)
		{
			dtxt("I'll assume you summoned me on purpose and weren't just mindlessly clicking the Chaos Candle?");
			dc.doPose("thinkingatplayer");
			btns("", "...", 0, 3);
		}
		else if (diagnumber == 3)
		{
			dc.doPose("asking");
			dtxt("Well! What say you, noble Tromboner?");
			// Both answers reach id 10, but "um..." detours through id 5 first.
			btns("greetings!", "um...", 10, 5);
		}
		else if (diagnumber == 2)
		{
			// Id 2 is the returning-player entry, which skips the intro and jumps straight to the
			// card pitch at 14 or the refusal at 25.
			dtxt(randomPhrase(returngreetings) + " Shall we continue?");
			btns("Yah","Nope",14,25);
			dc.doPose("happy");
		}
		else if (diagnumber == 5)
		{
			dtxt("Ah, does this surprise you? Did you not expect this? That is fair. But is not the path of the Tromboner one filled with surprises?...");
			btns("","...",0,10);
			dc.doPose("thinking");
		}
		else if (diagnumber == 10)
		{
			dtxt("Only an inquisitive soul would find me here. Do you seek to become the Trombone Champ?");
			btns("Yes","Nope",11,25);
			dc.doPose("thinkingatplayer");
		}
		else if (diagnumber == 11)
		{
			dtxt("Buddy... do you even really know what the ''Trombone Champ'' is?");
			btns("Yes","Nope",12,13);
			dc.doPose("thinkingatplayer");
		}
		else if (diagnumber == 12)
		{
			dtxt("Hmm? Are you just saying what you think I want to hear?... Or are you for real? Well... maybe it doesn't matter. The Baboons will show you the way.");
			btns("","...",0,14);
			dc.doPose("thinking");
		}
		else if (diagnumber == 13)
		{
			dtxt("Well, you will in time. Yes... The Baboons will show you the way...");
			btns("","...",0,14);
			dc.doPose("thinking");
		}
		else if (diagnumber == 14)
		{
			dtxt("I can help you become the Trombone Champ... But I need Magick to do so. And my Magick requires sacrificing Tromboner Cards!");
			btns("","...",0,216546);
			dc.doPose("asking");
		}
		else if (diagnumber == 216546)
		{
			dtxt("Why does my Magick require you to sacrifice Tromboner Cards, you ask? It's best not to ask questions like this. Just go with the flow!");
			btns("","...",0,20);
			dc.doPose("thinkingatplayer");
		}
		else
		if (diagnumber == 20)
		{
			dtxt("So, will you agree to help me?");
			btns("Yes","Nope",22,25);
			dc.doPose("asking");
		}
		else if (diagnumber == 22)
		{
			dtxt("Excellent! Ha ha ha ha ha!! Yes! Yes! Yesssss!!!");
			btns("","...",0,50);
			dc.doPose("happy");
		}
		else if (diagnumber == 25)
		{
			dtxt(randomPhrase(denied));
			// "Wait!" leads to 30, where a "Yes" returns to the pitch at 14, so a refusal can be
			// undone once before 32 closes the dialogue.
			btns("Bye!","Wait!",999,30);
			dc.doPose("sad");
		}
		else if (diagnumber == 30)
		{
			dtxt("Oh! have you changed your mind?");
			btns("Yes","Nope",14,32);
			dc.doPose("thinkingatplayer");
		}
		else if (diagnumber == 32)
		{
			dtxt(randomPhrase(denied));
			btns("","Bye",0,999);
			dc.doPose("sad");
		}
		else
		if (diagnumber == 50)
		{
			csc.showDemonCards();
			// The request is built from the first three csc.demonask entries, each used as an
			// index into allcardnames.
			dtxt("I currently require one ''" + allcardnames[csc.demonask[0]] + ",'' one ''" + allcardnames[csc.demonask[1]] + ",'' and one ''" + allcardnames[csc.demonask[2]] + ".'' Can you give me these cards?");
			// Only the labels depend on checkDemonAsk; both cases route to 60 or 70, and 60
			// repeats the check before anything is taken.
			if (csc.checkDemonAsk() == true)
			{
				btns("Yes","No!",60,70);
			}
			else
			if (csc.checkDemonAsk() == false)
			{
				btns("Hmm...","Nope",60,70);
			}
			dc.doPose("asking");
		}
		else if (diagnumber == 60)
		{
			// If the player lacks the cards, the path moves on to 80, which offers a swapped
			// request for 100 turds instead of ending the dialogue.
			if (csc.checkDemonAsk() == false)
			{
				csc.hideDemonCards();
				dtxt("Hey! You don't actually have these cards!");
				btns("","...",0,80);
				dc.doPose("sad");
			}
			else
			if (csc.checkDemonAsk() == true)
			{
				dtxt(randomPhrase(confirm_giving));
				btns("Yep","Nope",64,70);
				dc.doPose("evil");
			}
		}
		else if (diagnumber == 64)
		{
			dtxt(randomPhrase(gave_cards));
			// Leads to 9999, which clears the text and makes the csc calls for giving cards and
			// the summon animation.
			btns("","...",0,9999);
			dc.doPose("evil");
		}
		else if (diagnumber == 70)
		{
			csc.hideDemonCards();
			dtxt(randomPhrase(denied) + " If you change your mind, summon me again.");
			btns("","Bye",0,999);
			dc.doPose("sad");
		}
		else if (diagnumber == 80)
		{
			dtxt("But wait... perhaps there are three other cards that will work...");
			btns("go on...","don't care",85,32);
			dc.doPose("thinking");
		}
		else if (diagnumber == 85)
		{
			csc.hideDemonCards();
			dtxt("Yes! I've thought of three new cards that would also work!");
			btns("","...",0,87);
			dc.doPose("idea");
		}
		else if (diagnumber == 87)
		{
			csc.hideDemonCards();
			dtxt("However... it will take 100 turds for me to make this new Magick work. Will you give me 100 turds?");
			btns("Sure","nope",89,32);
			dc.doPose("asking");
		}
		else if (diagnumber == 89)
		{
			// For example, a balance of 73 shows "you have 73 turds" and exits through 32; a
			// balance of 100 or more goes on to the confirmation at 90.
			if (csc.currency_turds < 100)
			{
				dtxt("Oh... but... you have " + csc.currency_turds + " turds... I need 100...");
				btns("","oops",0,32);
				dc.doPose("sad");
			}
			else
			{
				dtxt("So just to confirm... you'll give me 100 turds, and I'll change my card request. OK?");
				btns("yes","nope",90,32);
				dc.doPose("asking");
			}
		}
		else if (diagnumber == 90)
		{
			// Turds are deducted only here, after the confirmation. The only way into 90 is the
			// sufficient-balance branch of 89. Returning to 50 then shows the request produced by
			// switchDemonAsk.
			csc.currency_turds -= 100;
			csc.setTootsAndTurds();
			csc.switchDemonAsk();
			dtxt("Done! Thank you, friend!");
			btns("","...",0,50);
			dc.doPose("idea");
		}
		else if (diagnumber == 200)
		{
			dtxt(randomPhrase(back_after_buying_sacks));
			btns("","...",0,50);
			dc.doPose("happy");
		}
		else if (diagnumber == 300)
		{
			dtxt("Hello again, friend. I feel like our time together is reaching an end.");
			btns("","...",0,302);
			dc.doPose("asking");
		}
		else if (diagnumber == 302)
		{
			dtxt("I have one final request, but you're not going to like it...");
			btns("","...",0,304);
			dc.doPose("evil");
		}
		else if (diagnumber == 304)
		{
			dtxt("I need one of every single card. All fifty! Will you do this for me?");
			btns("yes","no way",312,310);
			dc.doPose("idea");
		}
		else if (diagnumber == 310)
		{
			dtxt("I understand this is difficult... But this last act will take a LOT of Magicks!");
			btns("","Bye",0,999);
			dc.doPose("sad");
		}
		else if (diagnumber == 312)
		{
			// Checked again at 314 before reaching 9999. If the check fails at 314, that branch
			// sets nothing, so no text changes and the buttons stay shrunk.
			if (csc.checkDemonAskFinal() == true)
			{
				dtxt("Are you sure? I will take one of every single card if you agree.");
				btns("yes","nope",314,310);
				dc.doPose("asking");
			}
			else
			if (csc.checkDemonAskFinal() == false)
			{
				dtxt("Oh... you don't have all fifty cards.");
				btns("","...",0,310);
				dc.doPose("sad");
			}

		}
		else if (diagnumber == 314)
		{
			if (csc.checkDemonAskFinal() == true)
			{
				dtxt("Excellent... then let us begin our final dance!");
				btns("","...",0,9999);
				dc.doPose("evil");
			}
		}
		else
		if (diagnumber == 400)
		{
			dtxt(randomPhrase(endgame_intro));
			btns("","...",0,402);
			dc.doPose("happy");
		}
		else if (diagnumber == 402)
		{
			dtxt(randomPhrase(endgame_hintintro));
			btns("","...",0,404);
			dc.doPose("thinking");
		}
		else if (diagnumber == 404)
		{
			// The doubled apostrophes wrap the hint in quote marks, as other lines do.
			dtxt("''" + randomPhrase(endgame_hint) + "''");
			btns("","thanks",0,999);
			dc.doPose("idea");
		}

		else if (diagnumber == 4561230)
		{
			dtxt("Hello again... When first we met, I said I needed Tromboner Cards to perform my Magicks...");
			btns("","...",0,4561231);
			dc.doPose("thinking");
		}
		else if (diagnumber == 4561231)
		{
			dtxt("There is Magick in these cards... But I cannot access the cards without you.");
			btns("","...",0,4561232);
			dc.doPose("thinkingatplayer");
		}
		else if (diagnumber == 4561232)
		{
			dtxt("He locked me in the Chaos Candle, you see... so I could not assist the Baboons.");
			btns("","...",0,4561233);
			dc.doPose("evil");
		}
		else if (diagnumber == 4561233)
		{
			dtxt("I've spent so long locked within the Candle that I've forgotten his name. Or maybe he tampered with my memories...");
			btns("","...",0,4561234);
			dc.doPose("thinking");
		}
		else if (diagnumber == 4561234)
		{
			dtxt("I do remember the knowledge that a Legendary Tromboner would one day find me. Could that be you?...");
			btns("","...",0,4561235);
			dc.doPose("thinkingatplayer");
		}
		else if (diagnumber == 4561235)
		{
			dtxt("Whatever! Let's continue!");
			btns("","OK",0,50);
			dc.doPose("idea");
		}
		else if (diagnumber == 65432650)
		{
			dtxt("Hmm... I feel a trembling within some of these Tromboner Cards...");
			btns("","...",0,65432651);
			dc.doPose("thinking");
		}
		else if (diagnumber == 65432651)
		{
			dtxt("Do you feel the same? Something hiding within this great Deck?... Anyways...");
			btns("","...",0,50);
			dc.doPose("thinkingatplayer");
		}

		else if (diagnumber == 98745661)
		{
			dtxt("Hmm... Is that it? Yes! That is all the magick I can perform.");
			btns("","...",0,98745663);
			dc.doPose("thinking");
			// setGridSprites runs as this line appears, before the player clicks on.
			csc.setGridSprites();
		}
		else if (diagnumber == 98745663)
		{
			dtxt("Were you hoping for more?... Sorry! That's all for me!");
			btns("","...",0,98745665);
			dc.doPose("thinkingatplayer");
		}
		else if (diagnumber == 98745665)
		{
			dtxt("Soon, you shall be ready to become the Trombone Champ... and learn my name!");
			btns("","...",0,98745667);
			dc.doPose("evil");
		}
		else if (diagnumber == 98745667)
		{
			dtxt("Now... where was I?...");
			// Joins the endgame chain at 402, so this path ends with the hint lines and then 999.
			btns("","...",0,402);
			dc.doPose("asking");
		}

		else if (diagnumber == 7341852)
		{
			dtxt("You did it! You defeated Trazom and became the Trombone Champ! Congratulations!");
			btns("","...",0,7341853);
			dc.doPose("idea");
		}
		else if (diagnumber == 7341853)
		{
			dtxt("I'm not sure why ''turds'' played such a big part in this story... But I'm sure you understand!");
			btns("","...",0,7341854);
			dc.doPose("thinkingatplayer");
		}
		else if (diagnumber == 7341854)
		{
			dtxt("Yep! Every aspect of this story makes perfect sense to you. I'm sure of it.");
			btns("","...",0,7341855);
			dc.doPose("happy");
		}
		else if (diagnumber == 7341855)
		{
			dtxt("The story DOES make sense... right?");
			btns("","...",0,7341856);
			dc.doPose("thinking");
		}
		else if (diagnumber == 7341856)
		{
			dtxt("Oh yeah! I never told you my name, did I ?");
			btns("","...",0,7341897);
			dc.doPose("thinkingatplayer");
		}
		else if (diagnumber == 7341897)
		{
			dtxt("I've been called many names throughout the ages... but most might know me as...");
			btns("","...",0,7341857);
			dc.doPose("evil");
		}
		else if (diagnumber == 7341857)
		{
			dtxt("...''George.'' Nice to meet you!");
			btns("","...",0,7341858);
			dc.doPose("happy");
		}
		else if (diagnumber == 7341858)
		{
			dtxt("I guess I could have told you that sooner.");
			btns("","...",0,7341859);
			dc.doPose("thinking");
		}
		else if (diagnumber == 7341859)
		{
			dtxt("Anyways. What are you going to do now?");
			btns("","...",0,7341860);
			dc.doPose("thinkingatplayer");
		}
		else if (diagnumber == 7341860)
		{
			dtxt("You can collect all of the cards again... or just aim for higher scores...");
			btns("","...",0,7341861);
			dc.doPose("thinking");
		}
		else if (diagnumber == 7341861)
		{
			dtxt("...And maybe, at some point in the future, there will be more succulent ''content'' for you to explore!");
			btns("","...",0,7341862);
			dc.doPose("idea");
		}
		else if (diagnumber == 7341862)
		{
			dtxt("Before you go, I'd like to say thank you. For it was you who lit the Chaos Candle and woke me from my slumber.");
			btns("","...",0,7341893);
			dc.doPose("happy");
		}
		else if (diagnumber == 7341893)
		{
			dtxt("Without you, I'd just be a guy stuck in a candle. Nobody wants to be that guy.");
			btns("","...",0,7341863);
			dc.doPose("thinkingatplayer");
		}
		else if (diagnumber == 7341863)
		{
			dtxt("Well! Dawdle not, noble Trombone Champ! Go out there and toot! Toot to thy heart's content!");
			btns("","...",0,999);
			dc.doPose("idea");
		}




		else if (diagnumber == 11215)
		{
			dtxt(randomPhrase(postgame_intro));
			btns("","...",0,11216);
			dc.doPose("thinkingatplayer");
		}
		else if (diagnumber == 11216)
		{
			dtxt(randomPhrase(postgame_body));
			btns("","...",0,999);
			dc.doPose("happy");
		}



		
	}

	/// <summary>
	/// Target ids stored by btns and read by clickbtn1 and clickbtn2; each call to btns overwrites
	/// both.
	/// </summary>
	int btnyeschoice;
	int btnnochoice;
	
	void hideBtns()
	{
		// The buttons are scaled to 0.01 rather than zero; showBtns tweens them back to full size.
		btn1obj.transform.localScale = new Vector3(0.01f,0.01f,1);
		btn2obj.transform.localScale = new Vector3(0.01f,0.01f,1);
	}
	
	IEnumerator showBtns(int delayTime)
	{
        // The delay is delayTime times 0.03 seconds. dtxt passes the word count plus 10, so 12
        // words give 22 × 0.03 = 0.66 s, while the last word (index 11) appears at 11 × 0.035 =
        // 0.385 s. The buttons therefore show up after the text is complete.
        float prog = delayTime * 0.03f;
        yield return new WaitForSeconds(prog);
		// Button 1 grows in over 0.1 s and button 2 over 0.2 s, both with an overshooting ease.
		LeanTween.scale(btn1obj, new Vector3(1,1,1), 0.1f).setEaseOutBack();
		LeanTween.scale(btn2obj, new Vector3(1,1,1), 0.2f).setEaseOutBack();
			
	}
	
	void btns(string btn1, string btn2, int choice1, int choice2)
	{
		btntext1.text = btn1;
		btntext2.text = btn2;
		
		btnyeschoice = choice1;
		btnnochoice = choice2;
		
		// An empty label deactivates that button's object; any other label reactivates it.
		if (btn1 == "")
		{
			btn1obj.SetActive(false);
		}
		else
		{
			btn1obj.SetActive(true);
		}
		
		if (btn2 == "")
		{
			btn2obj.SetActive(false);
		}
		else
		{
			btn2obj.SetActive(true);
		}
		
	}
	
	public GameObject btn1obj;
	public GameObject btn2obj;
	
	/// <summary>
	/// This flag debounces the buttons. A click sets it false, and resetClick restores it 0.6 s
	/// later through Invoke; clicks in between are ignored.
	/// </summary>
	bool readytoclick = true;
	
	public void clickbtn1()
	{
		if (readytoclick == true)
		{
			readytoclick = false;
			resetClickTimer();
			// Button 1 plays sound index 2 and button 2 plays index 1 of csc.sfx_buttons.
			csc.sfx_buttons[2].Play();
			doDialogue(btnyeschoice);
		}
	}
	public void clickbtn2()
	{
		if (readytoclick == true)
		{
			readytoclick = false;
			resetClickTimer();
			csc.sfx_buttons[1].Play();
			doDialogue(btnnochoice);
		}
	}

	

	

	void resetClickTimer()
	{
		Invoke("resetClick",0.6f);
	}

	void resetClick()
	{
		readytoclick = true;
	}

	void dtxt(string dtext)
	{
		txtbox.text = dtext;

		// Forcing a canvas update makes cachedTextGenerator reflect the full line before its lines
		// are counted. The layout is measured on the final text, and then the box is cleared for
		// the word-by-word reveal.
		Canvas.ForceUpdateCanvases();
		int linecount = txtbox.cachedTextGenerator.lines.Count;
		// The box rises 21 units for each wrapped line. For example, 3 lines give y = -30 + 63 =
		// 33.
		txtbox.gameObject.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-20,(-30+(linecount*21)),0);
		
		txtbox.text = "";
		
		
		fulld = "";
		
		// The babble length is floor(length × 0.08) with a minimum of 1. A 40-character line gives
		// 3, while a 10-character line gives floor(0.8) = 0, which is raised to 1.
		int texttimer = Mathf.FloorToInt(dtext.Length*0.08f);
		if (texttimer < 1)
		{
			texttimer = 1;
		}
		
		demonbabble.doBabbles(texttimer);

		// Splitting on single spaces means two adjacent spaces yield an empty entry, which still
		// takes a delay slot and adds a space.
		string[] strSplit = dtext.Split(' ');

		int i = 0;
		
		
		StartCoroutine(showBtns(strSplit.Length+10));

		foreach (string s in strSplit)
		{
			// Each word gets its own coroutine. They all run at once, and the index-based delays
			// (i × 0.035 s) are what put the words in order.
			StartCoroutine(addWord(s, i));
			
			i++;
		}

		
	}





	IEnumerator addWord(string word, int delayTime)
	{
        float prog = delayTime * 0.035f;

        yield return new WaitForSeconds(prog);
		// Each word is appended with a trailing space, so the finished text ends in a space.
		fulld = fulld + word + " ";

		txtbox.text = fulld+"";

	}
}
