/*
 * Builds the game-over page: a full-screen frame anchored at the origin, then two yellow labels
 * centred horizontally, the amount label 60 units below the time label; setTimeAndAmount fills
 * both texts.
 */
using System;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core;
using NorlaTix;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Label = Sce.PlayStation.HighLevel.GameEngine2D.Label;


namespace Man20s
{
	//游戏结束画面：背景图，存活时间和石头数量
	public class GameOverSprite:Node
	{
		private Label timeLabel;
		private Label amountLabel;
		
		public GameOverSprite () : base()
		{
			SpriteUV pageSprite = TextureCache.CreateWithSpriteFrameName("gameover.jpg");
			pageSprite.CenterSprite(TRS.Local.BottomLeft);
			pageSprite.Position = new Vector2(0,0);
			AddChild (pageSprite);
			
			// Children are added as page 0, time label 1, amount label 2, and the tests read the
			// labels by these indexes.
			timeLabel = createLabel(new Vector2(TALLEVIAConfig.DESIGN_RESOLUTION.X/2,TALLEVIAConfig.DESIGN_RESOLUTION.Y/2));
			amountLabel = createLabel(new Vector2(TALLEVIAConfig.DESIGN_RESOLUTION.X/2,TALLEVIAConfig.DESIGN_RESOLUTION.Y/2-60));
		}
		
		private Label createLabel(Vector2 position){
			Label label = new Label ();
			label.Color = Colors.Yellow;
			label.FontMap = TextureCache.GetFontMap("hemihead.ttf");
			label.Position = position;
			AddChild(label);
			return label;
		}
		
		public void setTimeAndAmount(string time, string amount){
			timeLabel.Text = time;
			amountLabel.Text = amount;
		}
	}
}
