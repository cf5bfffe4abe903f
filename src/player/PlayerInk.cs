/*
 * Runs the tattoo shop for a local player. Each frame, Update picks the nearest shop actor in
 * reach and fades the popup in or out. Holding the attack button fills a meter, and a full meter
 * calls TryBuy once. Draw and its helpers then show the backing panel, spell details, price and
 * fill spinner. Draw and DrawPrice read the alpha, inkIdx, latestInkIdx and inkAmt values that
 * Update has just left.
 */
using System;
using CharlieWin.character;
using Microsoft.Xna.Framework;
using CharlieWin.magic;
using CharlieWin.magic.spells;
using MapEdit;
using CharlieWin.text;
using CharlieWin.menu;
using Microsoft.Xna.Framework.Graphics;
using Actor = ClothesEdit.character.Actor;

namespace CharlieWin.player
{
	/// <summary>
	/// Holds shop selection and purchase state for one player, whose cash and inventory it uses
	/// directly.
	/// </summary>
	public class PlayerInk
	{
	#region Members
		
		private	Player p;
		
		/// <summary>
		/// Index into Game1.actorMgr.actor of the selected shop actor, or -1 when none is selected.
		/// </summary>
		private int		inkIdx;
		/// <summary>
		/// Last valid inkIdx, kept so Draw can still size the panel while it fades out after inkIdx
		/// drops to -1.
		/// </summary>
		private int		latestInkIdx;
		/// <summary>
		/// Popup fade from 0 to 1, which Draw also uses as the base of its scale.
		/// </summary>
		private float	alpha;
		
		/// <summary>
		/// Purchase meter: it rises while the button is held, and crossing 1 buys.
		/// </summary>
		private float	inkAmt;
		/// <summary>
		/// True from a fresh button press until the button is released.
		/// </summary>
		private bool	inkClickState;
		private bool	pInkClick;
		
		private float	inkFrame;
		
	#endregion

		public PlayerInk( Player p )
		{
			this.p = p;
		}
		
		public bool Shopping()
		{
			return (inkIdx > -1);
		}

		public void Update( Character me )
		{	
			int		bestShop;
			float	bestDist;
			
			bestShop =  -1;
			bestDist = 0f;
			
			bool	xButton, yButton;
			
			xButton = me.charKeys.keyHoldX;
			yButton = me.charKeys.keyHoldY;
			
			int	oldInkIdx = inkIdx;
			
			// With shops disabled and no free tattoos, selection is cleared, and the inkFrame and
			// selection scan are skipped.
			if ( !Game1.map.shopsEnabled && !Game1.map.freeTats )
			{
				inkIdx = -1;
			}
			else
			{
				if ( inkIdx > -1 )
				{
					if ( inkFrame < 1 )
					{
						inkFrame += Game1.frameTime;
						if ( inkFrame > 1 )
							inkFrame = 1;
					}
				}
				else
				{
					if ( inkFrame > 0 )
					{
						inkFrame -= Game1.frameTime;
						if ( inkFrame < 0 )
							inkFrame = 0;
					}
				}
				
				// Picks the closest eligible actor by Manhattan distance under 100, measured to a
				// point 120 units to one side of the actor, depending on face. Example: with face
				// 0 the point is loc.X + 120, so a player at dx 50, dy 30 scores 80 and qualifies.
				for ( int i=0; i < Game1.actorMgr.actor.Length; i++ )
				{
					if ( Game1.actorMgr.actor[i].exists &&
						 Game1.actorMgr.actor[i].ink > -1 &&
						 !Game1.player.CheckInkConflict( me, i ) )
					{
						Actor	a;
						Vector3	diff;
						float	distTot;
						
						a = Game1.actorMgr.actor[i];
						
						diff = a.loc + new Vector3( (a.face == 0 ? -1 : 1 ) * -120, 0, 0 ) - me.loc;
						if ( diff.X < 0 )
							diff.X = -diff.X;
						if ( diff.Y < 0 )
							diff.Y = -diff.Y;
						distTot = diff.X + diff.Y;
						// Remote characters never select a shop, so only the local player gets a
						// popup.
						if ( distTot < 100 && ( bestShop == -1 || distTot < bestDist ) && !me.charUpdate.IsRemoteCharacter() )
						{
							bestShop = i;
							bestDist = distTot;
						}
					}
				}
				
				// An open inventory cancels shop selection.
				if ( bestShop > -1 && p.inv.active )
				{
					bestShop = -1;
				}
				
				// A selection only holds during idle or run animations; any other animation clears
				// it.
				switch ( me.cAnim.animName )
				{
					case "idle":
					case "idlew":
					case "idlec":
					case "idlex":
					case "idleg":
					case "run":
					case "runw":
					case "runc":
					case "runx":
					case "rung":
					case "idles":
					case "runs":
					case "idler":
					case "idled":
					case "rund":
					case "idlea":
					case "runa":
					case "idlem":
					case "runm":
						inkIdx = bestShop;
						break;
					default:
						inkIdx = -1;
						break;
				}
			}
			
			// Changing target resets the meter and button state. If the button is already held,
			// there is no new press edge, so it must be released and pressed again. Alpha drops to
			// at most 0.5 so the popup pops in again.
			if ( oldInkIdx != inkIdx )
			{
				inkAmt = 0;
				if ( alpha > 0.5f )
					alpha = 0.5f;
					
				inkClickState = false;
			}
			
			if ( inkIdx > -1 )
			{
				latestInkIdx = inkIdx;
				
				if ( alpha < 1 )
				{
					alpha += Game1.frameTime * 10;
				}
				if ( alpha > 1 )
					alpha = 1;
				
				// A purchase only starts on a press edge, when the button was not held last frame.
				// Release, or no press, clears it.
				if ( !pInkClick && xButton )
				{
					inkClickState = true;
				}
				if ( pInkClick && !xButton )
				{
					inkClickState = false;
				}
				if ( !pInkClick && !xButton )
				{
					inkClickState = false;
				}

				if ( inkClickState )
				{
					float	oldInkAmt;
					
					oldInkAmt = inkAmt;
					// The first held frame is raised to 0.1. After that the meter needs about 0.45
					// more of accumulated frameTime to reach 1. The old/new comparison fires
					// TryBuy exactly once per hold.
					inkAmt += Game1.frameTime * 2f;
					if ( inkAmt < 0.1f )
						inkAmt = 0.1f;
						
					if ( oldInkAmt < 1 && inkAmt >= 1 )
					{
						TryBuy( me, inkIdx, false );
					}
				}
				else
					inkAmt = 0.0f;
				
				Actor	shopActor = Game1.actorMgr.actor[inkIdx];
			}
			else
			{
				inkAmt = 0.0f;
								
				if ( alpha > 0 )
				{
					alpha -= Game1.frameTime * 10;
				}
				if ( alpha < 0 )
					alpha = 0;
					
				inkClickState = false;
			}
			
			pInkClick = xButton;
		}
		
		/// <summary>
		/// Buys the shop's spell tattoo if the character lacks it and can pay. Ink must be 1 to 7,
		/// because ink 0 has no tattoo slot (slot index is ink-1).
		/// </summary>
		private void TryBuy( Character me, int buyIdx, bool storeFood )
		{
			int		defID;
			Actor	buyActor;
			
			buyActor = Game1.actorMgr.actor[buyIdx];
			
			if ( buyActor.ink <= 0 || buyActor.ink >= 8 )
				return;
				
			if ( me.defIdx < 0 || me.defIdx >= 5 )
				return;
			
			// Catalog row for the character's def and band. Example: defIdx 2, band 1 gives row 7.
			defID = me.defIdx + me.band * 5;
				
			Spell spell = Magic.charSpellCatalog[defID].spell[buyActor.ink];
			
			if ( !me.stats.tattoo[buyActor.ink-1] )
			{
				// Kept for the "money never decreases" cheat, which puts the cash back as it was.
				float cash = p.cash;
				// Free tattoos take priority over coupons, so a coupon is not spent then. Either
				// way, the price is added first so the check and subtraction below leave cash net
				// unchanged.
				if ( Game1.map.freeTats && me.charInk.NeedsFreeTat() )
				{
					p.cash += spell.tattooPrice;
				}				
				else if ( p.inv.HasTattooCoupon() )
				{
					p.inv.UseTattooCoupon();
					p.cash += spell.tattooPrice;
				}
			
				if ( p.cash >= spell.tattooPrice )
				{
					p.cash -= spell.tattooPrice;
					if ( PlayerBuy.MoneyNeverDecreases() )
						p.cash = cash;
					// Flags cash and clothes for network sync after the tattoo is activated.
					p.net.needsNetWriteCash = true;
					me.charInk.Activate( buyIdx, buyActor.ink );
					p.net.needsNetWriteClothes = true;
				}
			}
		}
		
		public void DrawSpellData( int ink, Character me, Vector2 loc )
		{
			DrawSpellData( ink, me, loc, false );
		}
		
		public void DrawSpellData( int ink, Character me, Vector2 loc, bool price )
		{
			if ( ink <= -1 || ink >= 8 )
				return;
				
			if ( me.defIdx < 0 || me.defIdx >= 5 )
				return;
			
			bool			priceDraw;
			Spell			spell;
			int				defID;
			float			slotX;
			float			slotY;
			
			// priceDraw means the price view is shown for an already owned tattoo. Ink 0 never
			// counts as owned.
			priceDraw = ( price && ink > 0 && me.stats.tattoo[ink-1] );
			
			defID = me.defIdx + me.band * 5;
			spell = Magic.charSpellCatalog[defID].spell[ink];
			
			float			descString = Text.GetStringSpace( spell.name, 0.6f );

			//back
			slotX = 40;
			Game1.drawMgr.GetSpritesTexture().Draw( loc + new Vector2( slotX, 32 ), 14, new Vector2( 1, 1 ), 0f, 1.0f, 1.0f, 1.0f, 0.5f );
			
			//icon
			slotY = (priceDraw) ? 16 : 32;
			
			float			spellAlpha;
			
			spellAlpha = ( priceDraw ) ? 0.7f : 1.0f;
			// This value is passed as the sprite scale: 0.42 when owned, 0.6 otherwise.
			spellAlpha *= 0.6f;
			
			// Eight faint copies offset 2 pixels at 45° steps form a soft halo behind the icon.
			for ( int i=0; i < 8; i++ )
			{
				SpriteTools.sprite.Draw( Game1.attribsTex, loc + new Vector2( slotX, slotY ) + new Vector2( (float)Math.Cos( i * 45f * (float)Math.PI / 180 ), (float)Math.Sin( i * 45f * (float)Math.PI / 180 ) ) * 2, spell.sRect, new Color( 1, 1, 1, 0.1f ), 0f, new Vector2( 64, 64 ), spellAlpha, SpriteEffects.None, 1f );

			}
			SpriteTools.sprite.Draw( Game1.attribsTex, loc + new Vector2( slotX, slotY ), spell.sRect, new Color( 1, 1, 1, 1 ), 0f, new Vector2( 64, 64 ), spellAlpha, SpriteEffects.None, 1f );

			//cost
			if ( !priceDraw )
			{
				Text.DrawStat( InvFunc.ATTRIB_MP, (int)spell.cost, loc + new Vector2( slotX, 90 ), 0.35f, 1.0f );
			}

			//name and desc
			slotX = 85;
			Text.DrawText( spell.name, loc + new Vector2( slotX, 0 ), new Color( 1, 1, 1, 1 ), 0.45f, 0, 150f );
			
			float descSize = 0.45f;
			
			if ( priceDraw )
			{
				Text.DrawText( new System.Text.StringBuilder( CharlieText.alreadyowned ), loc + new Vector2( slotX, 0 ) + new Vector2( 0, 28 ), new Color( 0.5f, 1, 0.5f, 1 ), descSize, 0, 170f );
			}
			else
			{
				for ( int i=0; i < spell.desc.Length; i++ )
					Text.DrawText( spell.desc[i], loc + new Vector2( slotX, 0 ) + new Vector2( 0, (i+1) * 28 ), new Color( 0.5f, 1, 0.5f, 1 ), descSize, 0, 170f );
			}
			
			//buy
			if ( price && !priceDraw )
			{
				DrawPrice( me, loc + new Vector2( 280, 120 ), spell.tattooPrice );
			}
		}
		
		public void Draw( Character me )
		{
			if ( alpha <= 0 )
				return;
				
			float		tmpAlpha;
			Vector2 	screenLoc;

			tmpAlpha = alpha;
			// Adds a sine bulge so the popup overshoots mid-fade. Example: alpha 0.5 gives scale
			// 1.2, and alpha 1 gives about 1.0.
			tmpAlpha += (float)Math.Sin( alpha * 3.14f ) * 0.7f;
			
			screenLoc = ScrollManager.GetScreenLoc( me.loc + new Vector3( 0, -500, 0 ), 1f );
			
			Vector2		scale;
			
			scale = new Vector2( tmpAlpha, tmpAlpha );
			
			// Clamps the anchor so the panel stays on screen horizontally and below the top.
			if ( screenLoc.X > 1000 )
				screenLoc.X = 1000;
			if ( screenLoc.X < 280 )
				screenLoc.X = 280;
			if ( screenLoc.Y < 180 )
				screenLoc.Y = 180;

			Vector2		invOffset = new Vector2( 270, 120 );
			Vector2		size = invOffset * tmpAlpha;
			

			Vector2		descLoc = new Vector2( screenLoc.X,
											   screenLoc.Y + 90 + size.Y / 2 );
			
			if ( latestInkIdx > -1 )	//Previous
			{
				Actor		curActor;
				
				curActor = Game1.actorMgr.actor[latestInkIdx];
				if ( curActor.ink > -1 && curActor.ink < 8 )
				{
					int		defID;
					
					if ( me.defIdx >= 0 && me.defIdx < 5 )
					{
						defID = me.defIdx + me.band * 5;
						Spell spell = Magic.charSpellCatalog[defID].spell[curActor.ink];
						// Owned tattoos get a half-height panel, since only the name and the owned
						// note are drawn.
						if ( curActor.ink > 0 && me.stats.tattoo[curActor.ink-1] )
						{
							size.Y *= 0.5f;
							InvFunc.DrawRect( descLoc + new Vector2( 0, -10 ), size, tmpAlpha, new Color( new Vector4( 0, 0, 0, 0.8f ) ), true );
						}
						else
						{
							InvFunc.DrawRect( descLoc + new Vector2( 0, -10 ), size, tmpAlpha, new Color( new Vector4( 0, 0, 0, 0.8f ) ), true );
						}
					}
				}
			}
			
			// Spell details appear only once the fade has nearly finished.
			if ( inkIdx > -1 && alpha > 0.99f )
			{
				Actor		curActor;
				
				curActor = Game1.actorMgr.actor[inkIdx];
				
				DrawSpellData( curActor.ink, me, descLoc - size / 2, true );
			}
		}
		
		/// <summary>
		/// Draws the price box and, until the meter fills, the hold-to-buy spinner.
		/// </summary>
		private void DrawPrice( Character me, Vector2 loc, float price )
		{		
			bool		invFree;
			
			invFree = p.inv.HasTattooCoupon();
			
			if ( Game1.map.freeTats && me.charInk.NeedsFreeTat() )
				invFree = true;
			
			Vector2		invSize = new Vector2( 80, 30 );
			
			if ( invFree )
			{
				invSize.X += 2;
			}
			
			// Widens the box for prices of 100 or more. This check runs before the ×100 scaling
			// below.
			if ( price >= 100 )
				invSize.X += 20;

			loc.X -= invSize.X;
			InvFunc.DrawRect( loc, invSize, 1, new Color( new Vector4( 0, 0, 0, 0.8f ) ), false );
			
			price *= 100;
			int			display = (int)price;
			
			if ( invFree )
			{
				Text.DrawText( Menu.freeStr, loc + invSize + new Vector2(-4, -20), new Color( 0.15f, 1 , 0.15f, 1 ), 0.75f, 2 );
			}
			else
			{
				// Tints the price red when it exceeds the player's cash. Both sides are scaled by
				// 100.
				float		colorRemover = ( price > 100f * p.cash ) ? 0.15f : 1.0f;
				Text.DrawPrice( display, loc + invSize + new Vector2(-4, -20), new Color( 1, colorRemover, colorRemover, 1 ), (price >= 100) ? new Vector2( 0.6f, 0.75f ) : new Vector2( 0.75f, 0.75f ) );
			}
			
			if ( inkAmt < 1 )
			{
				int		showAmount;
				Vector2	spinLoc;

				// One dot per eighth of the meter, each 0.785 rad apart. An extra dot sweeps to
				// the current fill. Example: inkAmt 0.5 gives 4 dots, with the sweeping dot at
				// 2.355 rad.
				showAmount = (int)(inkAmt * 8);

				spinLoc = loc + ( invSize ) / 2 + new Vector2( 16, 32 );
				
				const float scale = 0.5f;
				
				//draw dots
				for ( int i=0; i < showAmount; i++ )
				{
					float		radians;
					
					radians = i * 0.785f;
					
					SpriteTools.sprite.Draw( Game1.attribsTex, spinLoc, new Rectangle( 64 * 1, 512, 64, 64 ), new Color( 1, 1, 1, 1 ), radians, new Vector2( 0f, 64f ), scale, SpriteEffects.None, 1f );

					//centered circle
					if ( i == showAmount-1 )
					{
						SpriteTools.sprite.Draw( Game1.attribsTex, spinLoc, new Rectangle( 64 * 1, 512, 64, 64 ), new Color( 1, 1, 1, 1 ), inkAmt * 6.28f - 0.785f, new Vector2( 0f, 64f ), scale, SpriteEffects.None, 1f );
					}
				}
				
				melvelinPort.DrawButtonAttrib( melvelinPort.InputAction.NormalAttack, spinLoc, new Color( 1, 1, 1, 1 ), 0f, new Vector2( 64, 64 ), scale, SpriteEffects.None, 1f );
			}
		}

		internal int GetInkIdx()
		{
			return inkIdx;
		}

		/// <summary>
		/// Returns the icon rectangle for the spell in special slot i, or an empty rectangle when
		/// the slot is out of the catalog row's range.
		/// </summary>
		internal static Rectangle GetRect( Character me, int i )
		{
			int		defID = me.defIdx + me.band * 5;
			int		slot = me.stats.specialSlot[i];
			
			Rectangle	rect = new Rectangle( 0, 0, 0, 0 );
			
			if ( slot > -1 && slot < Magic.charSpellCatalog[defID].spell.Length )
			{
				rect = Magic.charSpellCatalog[defID].spell[slot].sRect;
			}
			
			return rect;
		}
	}
}
