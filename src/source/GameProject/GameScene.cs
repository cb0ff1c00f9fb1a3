/*
 * Runs a dodge game: the player steers a plane with the pad while stones seeded beyond the screen
 * edges are aimed at it, and the time survived is shown on screen. OnEnter builds the sprites and
 * schedules Update for every frame. Update drives a state machine that moves Init → Gaming → Dead
 * → GameOver → Gaming. During Gaming each frame reads the stopwatch, moves and clamps the plane,
 * tests collisions, re-aims stones and scrolls two background tiles. Stones live both in
 * stoneSpriteList, which the logic iterates, and in spriteListForStone, which draws them, and
 * every add or remove touches both.
 */
using System;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core;
using NorlaTix;
using System.Collections.Generic;
using System.Diagnostics;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;
using Label = Sce.PlayStation.HighLevel.GameEngine2D.Label;
using Animation = NorlaTix.Animation;


namespace Man20s
{
	/// <summary>
	/// Tuning values read by GameScene, in design-resolution pixels; plane and background speeds
	/// are applied per Update call without dt scaling.
	/// </summary>
	public class GameConfig
	{
		public GameConfig ()
		{
		}
			
		public static float BACKGROUND_MOVE_SPEED = 0.3f;
		public static float PLANE_MOVE_SPEED = 3.5f;
		public static float PLANE_RADIUS = 8;
		public static float STONE_GAP = 80;
		/// <summary>
		/// Aim velocity per axis is offset / STONE_ATTACK_PLANE_TIME × speed, so a stone 900 px
		/// from the plane at speed 13 gets 900 / 1800 × 13 = 6.5 on that axis.
		/// </summary>
		public static float STONE_INITIAL_SPEED = 13f;
		public static float STONE_MIN_MOVE_VELOCITY = 0.8f;
		public static float STONE_ATTACK_PLANE_TIME = 1800f;
		/// <summary>
		/// New stones are added while Count is at most 129, so the list stops growing at 130; after
		/// that each trigger raises the speed instead.
		/// </summary>
		public static float STONE_MAX_COUNT = 129f;
		public static float STONE_SPEEDUP_STEP = 0.05f;
	}

	public class GameScene:TALLEVIAScene
	{
		public enum GameState {
			Init,
			Gaming,
			Dead,
			GameOver
		}
		
		/// <summary>
		/// Seconds accumulated since the crash; collideCheck resets it and the Dead state reads it.
		/// </summary>
		private float explodeTime=0;
		
		public GameState gameState;
		private SpriteUV sprite_Explosion;
		private SpriteUV planeSprite;
		private TextureInfo stoneTextureInfo;//石头纹理
		private SpriteList spriteListForStone;//石头大批量精灵，内部确保了精灵们的数量最少
		List<StoneSprite> stoneSpriteList = new List<StoneSprite>();
		
		private const float backSpriteWidth = 1920f;
		private SpriteUV backSprite1;
		private SpriteUV backSprite2;
		private SpriteUV initialPageSprite;
		private GameOverSprite gameoverSprite;
		private Stopwatch stopwatch;
		private Label timeLabel;
		private string timeStr;
		/// <summary>
		/// Multiplier for aim velocities; only restartGame resets it, and it rises by
		/// STONE_SPEEDUP_STEP once the stone cap is reached.
		/// </summary>
		public float currentStoneSpeed = GameConfig.STONE_INITIAL_SPEED;
		
		/// <summary>
		/// Counts off-screen re-aims and is never reset, so its even/odd trigger carries over
		/// between rounds.
		/// </summary>
		int outScreenStoneCount = 0;
		
		/// <summary>
		/// Incremented once per moveStoneList call; its parity picks which half of the stones that
		/// call handles.
		/// </summary>
		int moveStoneIndex = 0;
		
		/// <summary>
		/// Construction only loads the stone texture and audio; sprites are built in OnEnter, which
		/// also schedules Update, so Update never runs before they exist.
		/// </summary>
		public GameScene () : base()
		{
			stopwatch = new Stopwatch ();
			gameState = GameState.Init;
			
			//将此纹理，作为spriteList的载体，那个spriteList用来存储大批量相同纹理，但不同坐标，不同旋转角的精灵
			stoneTextureInfo = new TextureInfo("/Application/Resources/Textures/stone.png");
			initAudio();
		}
		
		/// <summary>
		/// Both effects are preloaded ahead of their use in Update and collideCheck, and background
		/// music starts as soon as the scene is constructed.
		/// </summary>
		private void initAudio(){
			//load sound effect
			AudioCache.SetEffectsDirectory("/Application/Resources/Audio/Effects/");	
			AudioCache.PreLoadEffect ("explosion3.wav");
			AudioCache.PreLoadEffect ("bonus.wav");
			
			//load background music
			AudioCache.SetMusicDirectory("/Application/Resources/Audio/Music/");	
			AudioCache.PreLoadBackgroundMusic ("game_background.mp3");
			AudioCache.PlayBackgroundMusic(AudioCache.BgmFiles[0], true);
			
		}
		
		public override void OnEnter ()
		{
			// The atlas frames must be registered before the CreateWithSpriteFrameName calls below
			// look them up by name.
			FrameCache.AddSpriteFramesWithFile ("texture", PixelFormat.Rgba);
			backSprite1 = TextureCache.CreateWithSpriteFrameName("background.jpg");
			
			backSprite1.CenterSprite(TRS.Local.BottomLeft);
			backSprite1.Position = new Vector2(0,0);
			AddChild (backSprite1);
			
			backSprite2 = TextureCache.CreateWithSpriteFrameName("background.jpg");
			backSprite2.CenterSprite(TRS.Local.BottomLeft);
			// The second tile starts one tile width to the right, so the pair covers 3840 px
			// without a gap for moveBackground to leapfrog.
			backSprite2.Position = new Vector2(backSpriteWidth,0);
			AddChild (backSprite2);
			
			//Create plane
			planeSprite = TextureCache.CreateWithSpriteFrameName("plane.png");
			planeSprite.CenterSprite(TRS.Local.Center);
			planeSprite.Position = TALLEVIAConfig.DESIGN_RESOLUTION/2;
			AddChild (planeSprite);
			
			//add initial page
			initialPageSprite = TextureCache.CreateWithSpriteFrameName("initialpage.jpg");
			initialPageSprite.CenterSprite(TRS.Local.BottomLeft);
			initialPageSprite.Position = new Vector2(0,0);
			// Added after the plane so this full-screen page covers it until the first button
			// press hides it.
			AddChild (initialPageSprite);
			
			//game over page
			gameoverSprite = new GameOverSprite();
			gameoverSprite.Position = new Vector2(0,0);
			AddChild (gameoverSprite);
			gameoverSprite.Visible = false;
			
			//anim for explode
			FrameCache.AddSpriteFramesWithFile ("explode", PixelFormat.Rgba);
			// Registers the "animExplode" animation that collideCheck runs on a hit.
			AnimationCache.AddAnimation ("explode", "animExplode", 0, 19);
			sprite_Explosion = TextureCache.CreateWithSpriteFrameName ("explode0.png");
			
			sprite_Explosion.CenterSprite (TRS.Local.Center);
			
			AddChild (sprite_Explosion);
			
			sprite_Explosion.Visible = false;
			
			//add time label
			UIFont uiFont = new UIFont("/Application/Resources/Fonts/hemihead.ttf",30,FontStyle.Bold);
			FontMap spriteFont = new FontMap(uiFont.GetFont(),512);
            this.timeLabel = new Label ();
            this.timeLabel.Color = Colors.Yellow;
			this.timeLabel.FontMap = spriteFont;
            this.timeLabel.Text = "0s";
            // Placed 60 px from the left and 60 px in from the maximum Y edge of the design area.
            this.timeLabel.Position = new Vector2(60,TALLEVIAConfig.DESIGN_RESOLUTION.Y-60);
            AddChild(this.timeLabel);
            timeLabel.Visible = false;
			
			// Without this the Update override is never called; from here on it runs every frame.
			Scheduler.Instance.ScheduleUpdateForTarget(this, 0, false);
		}
		
		/// <summary>
		/// Seeds a ring of stones around the screen, one every STONE_GAP (80) px along each edge
		/// starting at 20. Each stone is pushed outward by a random 0–180 px in steps of 20, so the
		/// ring is ragged.
		/// </summary>
		private void initStoneList(){
			
			// The SpriteList is created once and reused on later rounds; clearStoneList only
			// removes its children.
			if (null==spriteListForStone) {
				//初始化SpriteList
				spriteListForStone = new SpriteList (stoneTextureInfo);
				AddChild (spriteListForStone);
			}
		
			System.Random r = new System.Random ();
			//上边界
			float ytop = 60.0f;
			// For a design width W this row holds ceil((W − 20) / 80) stones.
			for (float x=20; x<TALLEVIAConfig.DESIGN_RESOLUTION.X; x+=GameConfig.STONE_GAP) {
					StoneSprite sprite = new StoneSprite();
					sprite.Position = new Vector2(x,ytop - r.Next(0,10)*20);
					stoneSpriteList.Add(sprite);
			}
			//下边界
			float ybottom = TALLEVIAConfig.DESIGN_RESOLUTION.Y-60.0f;
			for (float x=20; x<TALLEVIAConfig.DESIGN_RESOLUTION.X; x+=GameConfig.STONE_GAP) {
					StoneSprite sprite = new StoneSprite();
					sprite.Position = new Vector2(x,ybottom + r.Next(0,10)*20);
					stoneSpriteList.Add(sprite);
			}
			//左边界
			float xleft = 30.0f;
			for (float y=20; y<TALLEVIAConfig.DESIGN_RESOLUTION.Y; y+=GameConfig.STONE_GAP) {
					StoneSprite sprite = new StoneSprite();
					sprite.Position = new Vector2(xleft- r.Next(0,10)*20,y);
					stoneSpriteList.Add(sprite);
			}
			//右边界
			float xright = TALLEVIAConfig.DESIGN_RESOLUTION.X-30.0f;
			for (float y=20; y<TALLEVIAConfig.DESIGN_RESOLUTION.Y; y+=GameConfig.STONE_GAP) {
					StoneSprite sprite = new StoneSprite();
					sprite.Position = new Vector2(xright+ r.Next(0,10)*20,y);
					stoneSpriteList.Add(sprite);
			}
			
			//设置大小，设置纹理
			for (int i=0; i<stoneSpriteList.Count; i++) {
				StoneSprite thisStone = stoneSpriteList [i];
				thisStone.Pivot = new Vector2 (0.5f, 0.5f);
				thisStone.Quad.S=new Vector2(15,11);//createWithFile已经根据图片原始宽高进行了缩放，如果不进行面积处理，那么size仍然是0，是一个单点
				thisStone.TextureInfo = stoneTextureInfo;//必须设置该属性
				//将精灵添加到spriteList，SpriteList自身在添加子精灵时，会进行时间排序
				this.spriteListForStone.AddChild (thisStone);
				
			}
			
		}
		
		/// <summary>
		/// Removes every stone from the draw list and empties the logic list; Update reads the
		/// count for the game-over screen before calling this.
		/// </summary>
		private void clearStoneList(){
			for (int i=0; i<stoneSpriteList.Count; i++) {
				StoneSprite thisStone = stoneSpriteList [i];
				this.spriteListForStone.RemoveChild (thisStone, true);
			}
			stoneSpriteList.Clear ();
		}
		
		/// <summary>
		/// Returns the round to its start: resets the speed and the plane, reseeds the ring that
		/// clearStoneList emptied and realigns the background tiles. outScreenStoneCount and
		/// moveStoneIndex are left as they are.
		/// </summary>
		private void restartGame(){
			currentStoneSpeed = GameConfig.STONE_INITIAL_SPEED;
			planeSprite.Position = TALLEVIAConfig.DESIGN_RESOLUTION/2;
			initStoneList ();
			backSprite1.Position = new Vector2(0,0);
			backSprite2.Position = new Vector2(backSpriteWidth,0);
		}
		
		/// <summary>
		/// Ticks here are hundredths of a second, and ms holds hundredths too. Example: 12345 gives
		/// ms 45, hours 0, minutes 2, seconds 3 and total 123, so "123.45s". Hours and minutes are
		/// folded back into seconds.
		/// </summary>
		private void updateTimeLabelByTicks(long elapseTicks){
        	int ms = (int)(elapseTicks%100);
			int hours = (int)elapseTicks/(100*60*60);
			int minutes = (int)(elapseTicks-hours*60*60*100)/(60*100);
			int seconds = (int)(elapseTicks-hours*60*60*100-minutes*60*100)/100;
			int totalSeconds = hours * 60 * 60 + minutes * 60 + seconds;
            this.timeStr = totalSeconds + "." +ms.ToString("00")+ "s";
            this.timeLabel.Text = timeStr;
        }
		
		public override void Update (float dt)
		{
			
			// Init waits for any button; the first round seeds stones through initStoneList, and
			// later rounds do it through restartGame.
			if (gameState==GameState.Init) {
				if (PlayerInput.AnyButton()==true) {
					AudioCache.PlayEffect ("bonus.wav");
					gameState = GameState.Gaming;
					
					timeLabel.Visible = true;
					stopwatch.Reset();
					stopwatch.Start();
					
					initialPageSprite.Visible = false;
					initStoneList();
				}
			}
			else if (gameState==GameState.Gaming) {
				// Dividing by one hundredth of the stopwatch frequency turns raw ticks into
				// hundredths of a second, the unit updateTimeLabelByTicks expects.
				long elapseTicksInSpecifiedUnit = stopwatch.ElapsedTicks/ (Stopwatch.Frequency / 100);
				updateTimeLabelByTicks(elapseTicksInSpecifiedUnit);
				
				// D-pad and both analog sticks add together, so using several at once moves the
				// plane faster than PLANE_MOVE_SPEED per frame.
				planeSprite.Position+=Input2.GamePad0.Dpad*GameConfig.PLANE_MOVE_SPEED;
				
				
				GamePadData gamePadData = GamePad.GetData(0);
				planeSprite.Position+=new Vector2(gamePadData.AnalogLeftX*GameConfig.PLANE_MOVE_SPEED,-gamePadData.AnalogLeftY*GameConfig.PLANE_MOVE_SPEED);
				planeSprite.Position+=new Vector2(gamePadData.AnalogRightX*GameConfig.PLANE_MOVE_SPEED,-gamePadData.AnalogRightY*GameConfig.PLANE_MOVE_SPEED);
				
				
				// Keeps the plane's centre at least PLANE_RADIUS (8 px) inside the left and right
				// edges.
				if (planeSprite.Position.X<GameConfig.PLANE_RADIUS) {
					planeSprite.Position=new Vector2(GameConfig.PLANE_RADIUS,planeSprite.Position.Y);
				}
				else if(planeSprite.Position.X>TALLEVIAConfig.DESIGN_RESOLUTION.X-GameConfig.PLANE_RADIUS){
					planeSprite.Position=new Vector2(TALLEVIAConfig.DESIGN_RESOLUTION.X-GameConfig.PLANE_RADIUS,planeSprite.Position.Y);
				}
				
				// The vertical margin is three radii, 24 px.
				if (planeSprite.Position.Y<GameConfig.PLANE_RADIUS*3) {
					planeSprite.Position=new Vector2(planeSprite.Position.X,GameConfig.PLANE_RADIUS*3);
				}
				else if(planeSprite.Position.Y>TALLEVIAConfig.DESIGN_RESOLUTION.Y-GameConfig.PLANE_RADIUS*3){
					planeSprite.Position=new Vector2(planeSprite.Position.X,TALLEVIAConfig.DESIGN_RESOLUTION.Y-GameConfig.PLANE_RADIUS*3);
				}
				
				// Collision is tested before the stones are re-aimed; on a hit the state becomes
				// Dead, but moveStoneList and moveBackground still run for this frame.
				collideCheck();
				
				moveStoneList();
				
				moveBackground();
				
			}else if (gameState==GameState.Dead) {
				// The explosion shows for just over 1.1 s of accumulated dt before the game-over
				// screen replaces it.
				explodeTime+=dt;
				if (explodeTime>1.1f) {
					planeSprite.Visible=true;
					sprite_Explosion.Visible=false;
					
					gameState=GameState.GameOver;
					
					timeLabel.Visible=false;
					
					//显示游戏结束画面
					gameoverSprite.setTimeAndAmount(timeStr, ""+stoneSpriteList.Count);
					gameoverSprite.Visible = true;
					
					clearStoneList();
				}
			}
			else if (gameState==GameState.GameOver) {
				// Same entry steps as Init, except restartGame reuses the existing sprites.
				if (PlayerInput.AnyButton()==true) {
					AudioCache.PlayEffect ("bonus.wav");
					
					gameState = GameState.Gaming;
					timeLabel.Visible = true;
					stopwatch.Reset();
					stopwatch.Start();
					gameoverSprite.Visible = false;
					
					restartGame();
				}
				
			}
			
		}
		
		/// <summary>
		/// Stops at the first overlapping stone. On a hit it plays the explosion in place of the
		/// hidden plane, freezes the stopwatch and switches to Dead.
		/// </summary>
		private void collideCheck(){
			bool collide = false;
			for (int i=0; i<stoneSpriteList.Count; i++) {
				StoneSprite stone = stoneSpriteList[i];
				collide = isCollisionWithCircle (planeSprite.Position.X,planeSprite.Position.Y,stone.Position.X,stone.Position.Y,GameConfig.PLANE_RADIUS,stone.stoneRadius);
				if (collide) {
					break;
				}
			}
			if (collide) {
				AudioCache.PlayEffect ("explosion3.wav");
				planeSprite.Visible=false;
				sprite_Explosion.Visible=true;
				sprite_Explosion.Position=planeSprite.Position;
				Animation animExplode = new Animation ("animExplode", 1.5f, false);
				sprite_Explosion.RunAction (animExplode);
				
				explodeTime=0;
				gameState=GameState.Dead;
				
				stopwatch.Stop ();
			}
		}
		
		/// <summary>
		/// Touching circles count as a hit because the test uses &lt;=: centres 10 apart with radii
		/// 8 and 2 collide.
		/// </summary>
		private bool isCollisionWithCircle(float x1,float y1, float x2, float y2, float r1, float r2){
				//判断两个圆心之间的距离是否小于或等于两个半径的和
				if (FMath.Sqrt (FMath.Pow(x1-x2,2)+FMath.Pow(y1-y2,2))<=r1+r2) {
					return true;
				}
				return false;
		}
		
		/// <summary>
		/// Two 1920 px tiles scroll left 0.3 px per frame, and a tile past −1920 jumps to just
		/// right of the other: tile1 at −1920.1 with tile2 at −0.1 puts tile1 at 1919.9.
		/// </summary>
		void moveBackground ()
		{
			backSprite1.Position-=new Vector2(GameConfig.BACKGROUND_MOVE_SPEED,0);
			backSprite2.Position-=new Vector2(GameConfig.BACKGROUND_MOVE_SPEED,0);
			if (backSprite1.Position.X<-backSpriteWidth) {
				backSprite1.Position = new Vector2(backSprite2.Position.X+backSpriteWidth, 0);
			}
			if (backSprite2.Position.X<-backSpriteWidth) {
				backSprite2.Position = new Vector2(backSprite1.Position.X+backSpriteWidth, 0);
			}
		}
		
		/// <summary>
		/// Only assigns velocities and never changes positions here. Odd calls handle even indices
		/// and even calls handle odd indices, so each stone is revisited every second frame.
		/// </summary>
		void moveStoneList (){
			moveStoneIndex++;
			for (int i=0; i<stoneSpriteList.Count; i++) {
				if (moveStoneIndex%2==0) {
					if (i%2==0) {
						continue;
					}
				}
				else{
					if (i%2!=0) {
						continue;
					}
				}
				
				StoneSprite stone=stoneSpriteList[i];
				// A stone with zero velocity is aimed at the plane's current position, and it
				// keeps that heading until it passes the 200 px margin.
				if (stone.Velocity==Vector2.Zero) {
					float vx = -(stone.Position.X-planeSprite.Position.X)/GameConfig.STONE_ATTACK_PLANE_TIME * currentStoneSpeed;
					float vy = -(stone.Position.Y-planeSprite.Position.Y)/GameConfig.STONE_ATTACK_PLANE_TIME * currentStoneSpeed;
					stone.Velocity=new Vector2(vx,vy);
				}
				Random r = new System.Random ();
				// More than 200 px past any edge, the stone is re-aimed at the plane from where it
				// is, which sends it back across the screen.
				if (stone.Position.X<-200 || stone.Position.X>TALLEVIAConfig.DESIGN_RESOLUTION.X+200 || stone.Position.Y<-200 || stone.Position.Y>TALLEVIAConfig.DESIGN_RESOLUTION.Y+200) {
					float vx = -(stone.Position.X-planeSprite.Position.X)/GameConfig.STONE_ATTACK_PLANE_TIME * currentStoneSpeed;
					float vy = -(stone.Position.Y-planeSprite.Position.Y)/GameConfig.STONE_ATTACK_PLANE_TIME * currentStoneSpeed;
					int changeRange = 10;
					//防止选中出去后朝沿垂直于边界方向移动
					if (FMath.Abs(vx)<GameConfig.STONE_MIN_MOVE_VELOCITY) {
						if (vx<0) {
							vx-=r.Next(0,100)/100f*changeRange;
						}else{
							vx+=r.Next(0,100)/100f*changeRange;
						}
					}
					if (FMath.Abs(vy)<GameConfig.STONE_MIN_MOVE_VELOCITY) {
						if (vy<0) {
							vy-=r.Next(0,100)/100f*changeRange;
						}else{
							vy+=r.Next(0,100)/100f*changeRange;
						}
					}
					stone.Velocity=new Vector2(vx,vy);
					
					outScreenStoneCount++;
					
					//停留屏幕外的场景计数，到了偶数，就意味着有方块选中出去了
					//每次选中出去，就意味着会造出一块石头
					if (outScreenStoneCount%2==0) {
						// Over the cap, only later aims use the raised speed, because velocities
						// are recomputed only when zero or off-screen.
						if (stoneSpriteList.Count>GameConfig.STONE_MAX_COUNT) {
							//已经达到了最大数量，那么加快速度即可
							currentStoneSpeed+=GameConfig.STONE_SPEEDUP_STEP;
						}else{
							StoneSprite newStone = new StoneSprite();
							
							// The new stone starts on the edge the old one left by and keeps its
							// other coordinate; when two sides are past the margin, the first
							// matching side wins.
							if (stone.Position.X<-200) {
								newStone.Position=new Vector2(0, stone.Position.Y);
							}else if (stone.Position.X>TALLEVIAConfig.DESIGN_RESOLUTION.X+200) {
								newStone.Position=new Vector2(TALLEVIAConfig.DESIGN_RESOLUTION.X, stone.Position.Y);
							}else if (stone.Position.Y<-200) {
								newStone.Position=new Vector2(stone.Position.X, 0);
							}else if (stone.Position.Y>TALLEVIAConfig.DESIGN_RESOLUTION.Y+200) {
								newStone.Position=new Vector2(stone.Position.X,TALLEVIAConfig.DESIGN_RESOLUTION.Y);
							}
							
							// Set up the same way as the seeded stones, so it draws and is
							// collision-tested the same way.
							newStone.Pivot=new Vector2(0.5f,0.5f);
							newStone.Quad.S=new Vector2(15,11);//createWithFile已经根据图片原始宽高进行了缩放，如果不进行面积处理，那么size仍然是0，是一个单点
							newStone.TextureInfo = stoneTextureInfo;//必须设置该属性
							stoneSpriteList.Add(newStone);
							this.spriteListForStone.AddChild (newStone);
						}
					}
				}
			}
		}

		/// <summary>
		/// Only defers to the base scene.
		/// </summary>
		public override void OnExit ()
		{
			base.OnExit ();
			
		}
	}
}
