/*
 * Tracks one pandora box: its open state, the grade it has reached and who is opening it. RunOpen_
 * moves the box from Idle to Opening and records the opener, side and grade, and CancelOpen
 * returns it to Idle. UpGrade raises the grade up to maxGrade, and the effect handed out is picked
 * from effectList by assignedGrade.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiBattlePandoraBoxController : MultiBattleBaseController
{
    public      const   float       openWaitTime        = 5.0f;
    public      const   float       gradeUpSpanTime     = 60.0f;
    public      const   int         maxGrade            = 3;
    public      int                 myIndex;
    public      int                 openerNo;
    public      List<PandoraBoxManager.PandoraBoxEffect> effectList;       
    public      PandoraBoxController.PandoraBoxState     currentState       = PandoraBoxController.PandoraBoxState.Idle;
    public      float               openTimer;
    public      float               openedEffectTimer;
    public      float               gradeUpTimer;
    public      float               openedEffectWaitTime  = 3.0f; // パンドラをあけたときのエフェクトとか色々表示させている時間
    public      int                 grade                 = 1; // パンドラアイテムを開けた側から見たグレード MultiBattleだけ使用
    public      int                 assignedGrade         = 1;
    public      BattleSide          openerBattleSide;


    public  System.Action<BattleSide, int, PandoraBoxManager.PandoraBoxEffect>    PandoraEffectCallback        { get; set; }
    public  System.Action<BattleSide, int, PandoraBoxManager.PandoraBoxEffect>    FakePandoraEffectCallback    { get; set; }
    public  System.Action<int>  PandoraDestroyCallback            { get; set; }

    public PandoraBoxManager.PandoraBoxEffect GetCurrentPandoraEffect()
    {
        // assignedGrade counts from 1, so grade 1 reads element 0; the list needs at least
        // assignedGrade entries.
        return this.effectList[this.assignedGrade - 1];
    }
    
    //------------------------------------------------------------
    public void SetMyIndex(int index)
    {
   		this.myIndex = index;
    }
    public void SetPandoraEffectList(List<PandoraBoxManager.PandoraBoxEffect> list) 
    {
        this.effectList = list;
    }

	public PandoraBoxController.PandoraBoxState GetCurrentState()
	{
        return this.currentState;
	}

    public void CancelOpen()
    {
        // Resets the state and open timer but keeps the recorded opener, side and assigned grade.
        this.currentState = PandoraBoxController.PandoraBoxState.Idle;
        this.openTimer = 0.0f;
    }


	public void RunOpen_(int opener, int grade,BattleSide battleSide)
	{
		// Ignored unless Idle, so a second opener cannot overwrite one already opening.
		if(this.currentState == PandoraBoxController.PandoraBoxState.Idle){
			this.currentState      = PandoraBoxController.PandoraBoxState.Opening; // ここから累積を再開する			
			this.openerNo          = opener;
            this.assignedGrade     = grade;
     		this.openerBattleSide  = battleSide;
		}
	}
	
	public int GetGrade()
	{
        return this.grade;
	}
	
	//どのグレードになるかを取得するのに使用
    public int GetExpectedGrade()
    {
        int expectedGrade = this.GetGrade();
        // Adds the open wait and the effect time to the grade-up timer to predict the grade at the
        // end of opening. With gradeUpTimer 52, 52 + 5 + 3 = 60 meets the 60-second span, so grade
        // 2 predicts 3, while grade 3 stays 3.
        float  timer      = this.gradeUpTimer + MultiBattlePandoraBoxController.openWaitTime + this.openedEffectWaitTime;
        if (timer >= MultiBattlePandoraBoxController.gradeUpSpanTime)
        {
            expectedGrade += 1; 
            if (expectedGrade > MultiBattlePandoraBoxController.maxGrade)
            {
                expectedGrade = MultiBattlePandoraBoxController.maxGrade;
            }
        }
        return expectedGrade;
    }
	
    public void UpGrade()
    {
        // Stops at maxGrade, so further calls at grade 3 change nothing.
        if(this.grade < MultiBattlePandoraBoxController.maxGrade) {
            this.grade += 1;
        }
    }
	
}
