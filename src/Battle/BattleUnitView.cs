/*
 * Drives the on-screen side of one battle unit. SetUnit hooks the unit's and its team's events,
 * and the handlers play animator states and run coroutines for attacks, hits, death and slot
 * changes. Placement is handed to the SplatBillboard on the same object, which is either anchored
 * to a pivot transform or, during a move, set frame by frame. The public IsActing flag lets views
 * wait on each other, so an attack starts only once the attacker, its target and any opponent
 * aiming at the attacker are idle. When the battle manager skips animations, action logic runs at
 * once and hits show nothing.
 */
using System;
using System.Collections;
using System.Linq;
using RenraVio;
using UnityEngine;

namespace RenraVio.Battle
{

public class BattleUnitView : MonoBehaviour 
{
	public BattleUnit BattleUnit => battleUnit;

	/// <summary>
	/// Set only by SetUnit; SetSlot and every handler read it, so SetUnit must come first.
	/// </summary>
	private BattleUnit battleUnit;
	private BattlePosition battlePosition;
	/// <summary>
	/// Unit this view is attacking while PerformActionCO runs; other views read it so they wait
	/// before striking back. Cleared in EndActing.
	/// </summary>
	private BattleUnit currentTargetUnit;

	public GameObject unitVisuals;
	public GameObject unitImageGo;
	public Transform vfxPivot;

	private Animator animator;
	/// <summary>
	/// Animator state that EndActing returns to. An elemental request switches it to a ready pose,
	/// and the start of an action sets it back to Idle.
	/// </summary>
	private string currentIdleAnim = "Idle";
	private BattleArenaSlot slot;
	/// <summary>
	/// Handle of the running hit reaction, so that a new hit stops it and starts over; null when
	/// none runs.
	/// </summary>
	private Coroutine receiveDamageCO;

	private void Awake()
	{
		animator = GetComponent<Animator>();
	}

	public void EnterBattle()
	{
		animator.Play("Entrance");
	}

	public BattleArenaSlot Slot => slot;

	/// <summary>
	/// Reads battleUnit.Key for the object name, so SetUnit must run before this. Anchors the view
	/// to the slot through SplatBillboard.
	/// </summary>
	public void SetSlot(BattleArenaSlot slot)
	{
		this.slot = slot;
		PlaceAtWorldPivot(slot.transform);
		name = "UnitView_" + battleUnit.Key + "_" + slot.slotIndex;
	}

	public void SetUnit(BattleUnit battleUnit, BattlePosition battlePosition)
	{
		this.battleUnit = battleUnit;
		this.battlePosition = battlePosition;

		unitVisuals.GetComponentInChildren<SpriteRenderer>().sprite = DataLoader.LoadUnitBattleSprite(battleUnit.Key);
		unitImageGo.transform.localScale = Vector3.one * battleUnit.UnitData.ViewData.scale;

		// Negates the current x scale rather than setting a value, so the mirror is relative to
		// whatever scale the visuals already had.
		if (battlePosition == BattlePosition.Right)
		{
			unitVisuals.transform.localScale = new Vector3(-unitVisuals.transform.localScale.x, unitVisuals.transform.localScale.y, unitVisuals.transform.localScale.z);
		}

		// Team-wide requests are routed to this view's own unit, so every view on the team reacts
		// to them.
		battleUnit.BattleTeam.onActionRequest += HandleTeamActionRequest;
		battleUnit.onActionRequest += HandleActionRequest;
		battleUnit.onActionPerform += HandleActionPerform;
		battleUnit.onReceiveDamage += HandleReceiveDamage;
		battleUnit.onDie += HandleDeath;

		if(MonoSingleton<BattleManager>.I.IsTutorialBattle)
		{
			battleUnit.immortal = true;
		}


	}

	void HandleTeamActionRequest(BattleTeam bt, BattleActionType actionType)
	{
		HandleActionRequest(battleUnit, actionType);
	}

	void HandleActionRequest(BattleUnit bu, BattleActionType actionType)
	{
		// Skipping animations leaves the battle manager unpaused and the idle state unchanged.
		if (MonoSingleton<BattleManager>.I.SkipAnimations)
			return;

		if (MonoSingleton<BattleManager>.I.IsTurnBasedAction(actionType))
		{
			MonoSingleton<BattleManager>.I.PauseAction();
		}

		SetDebugColor(Color.green);

		switch (actionType)
		{
			// Physical and rotation requests only get the debug tint; elemental ones switch to a
			// held ready pose.
			case BattleActionType.PhysicalAttack:
				break;

			case BattleActionType.ElementalAttack:
				currentIdleAnim = "ElementalActionReady";
				animator.Play(currentIdleAnim);
				break;

			case BattleActionType.RotateClockwise:
			case BattleActionType.RotateCounterClockwise:
                break;
			default:
				break;
		}
	}

	void HandleReceiveDamage(BattleUnit attacker, BattleUnit defender, int dmgValue, ElementalAttackType elementalAttackType, BattleActionType actionType)
	{
		if (MonoSingleton<BattleManager>.I.SkipAnimations)
			return;
		
		// Set before the coroutine starts, so attackers polling this view begin waiting right
		// away.
		IsActing = true;

		if (receiveDamageCO != null)
		{
			StopCoroutine(receiveDamageCO);
		}
		receiveDamageCO = StartCoroutine(ReceiveDamageCO());
	}

	/// <summary>
	/// A dead unit first has its queued actions dropped and then plays Death for a fixed second; a
	/// living one plays Damage for the configured delay. Afterwards IsActing clears, and a dead
	/// unit's visuals are hidden.
	/// </summary>
	private IEnumerator ReceiveDamageCO()
	{
        if (battleUnit.IsDead)
        {
            MonoSingleton<BattleManager>.I.RemoveAllActionsOf(battleUnit);
        }

        SetDebugColor(Color.red);
		if (battleUnit.IsDead)
		{
			yield return PlayAnimationCO("Death", 1);
		}
		else
		{
			yield return PlayAnimationCO("Damage", MonoSingleton<ConfigManager>.I.battleConfig.receiveDamageAnimDelay); 
		}
		
		IsActing = false;
		SetDebugColor(battleUnit.IsAlive ? Color.white : Color.black);
		if (battleUnit.IsDead) 
		{
			HideGraphics();
		}

		receiveDamageCO = null;
	}
	

	private void HideGraphics()
	{
        ShowGraphics(false);
    }

	public void ShowGraphics(bool choice)
	{
        unitVisuals.gameObject.SetActive(choice);
    }

	/// <summary>
	/// Starts the state and waits the given seconds; it does not wait for the clip itself, so the
	/// duration alone sets the pacing.
	/// </summary>
	private IEnumerator PlayAnimationCO(string animName, float duration)
	{
		animator.Play(animName);
		yield return new WaitForSeconds(duration);
	}

	void HandleActionPerform(BattleUnit bu, BattleActionType actionType, UnitActionParameters pars, Action actionLogic)
	{
		// Without animations the logic runs synchronously inside the event, before this method
		// returns.
		if (MonoSingleton<BattleManager>.I.SkipAnimations)
		{
			actionLogic.Trigger();
			return;
		}
		StartCoroutine(PerformActionCO(actionType, pars, actionLogic));
	}

	public bool IsActing { get; private set; }

	/// <summary>
	/// Four waits run in order, each polling once per frame. First this view must stop acting, then
	/// the defender. Next, no opponent view may still be acting against this unit, and for
	/// turn-based actions no animation may be playing anywhere. Only then does the view claim
	/// IsActing and currentTargetUnit.
	/// </summary>
	IEnumerator PerformActionCO(BattleActionType actionType, UnitActionParameters pars, Action actionLogic)
	{
		while(IsActing)
		{
			yield return null;
		}

		var defendingUnitView = MonoSingleton<BattleManagerView>.I.GetUnitView(pars.defendingUnit);

		while (defendingUnitView.IsActing)
		{
			yield return null;
		}

		while (MonoSingleton<BattleManagerView>.I.GetUnitsOfTeam(MonoSingleton<BattleManager>.I.GetOpponentTeam(battleUnit.BattleTeam)).Any(x => x.IsActing && x.currentTargetUnit == battleUnit))
		{
			yield return null;
		} 

		while(MonoSingleton<BattleManager>.I.IsTurnBasedAction(actionType) && MonoSingleton<BattleManagerView>.I.AnyAnimationIsPlaying)
		{
			yield return null;
		}



		currentTargetUnit = pars.defendingUnit;
		IsActing = true;
		if (pars.isFocusAttack)
		{
			MonoSingleton<BattleManagerView>.I.uiFocusAttack.gameObject.SetActive(true);
			StartCoroutine(MonoSingleton<BattleManagerView>.I.uiFocusAttack.ShowForUnitCO(this));
		}


		currentIdleAnim = "Idle";
		animator.Play(currentIdleAnim);

		var viewData = battleUnit.UnitData.ViewData;
		var actionData = viewData.GetActionData(actionType, pars.elementalAttackType);

		// A ranged action at a defender in side slot 1, from an attacker outside side slot 1,
		// makes the unit in slot 1 of the attacker's team step back. Example: attacker in side
		// slot 0, defender in side slot 1, not melee gives true; a melee action or an attacker in
		// side slot 1 gives false.
		var mustMoveMiddleUnit = !actionData.isMelee && defendingUnitView.Slot.SideSlotIndex == 1 && Slot.SideSlotIndex != 1;

		// During elemental attacks, the target team's units up to the target's side slot and the
		// attacker team's units up to the attacker's side slot drop to sorting order -5;
		// RestoreUnitsSortingOrder resets them after the hit.
		if (actionType == BattleActionType.ElementalAttack)
		{
			var targetSideSlot = defendingUnitView.slot.SideSlotIndex;
			var targetTeamUnits = MonoSingleton<BattleManagerView>.I.GetUnitsOfTeam(defendingUnitView.battleUnit.BattleTeam);
			foreach (var u in targetTeamUnits)
			{
				if (u.Slot.SideSlotIndex <= targetSideSlot)
				{
					u.unitImageGo.GetComponent<SpriteRenderer>().sortingOrder = -5;
				}
			}

            var attackerSideSlot = slot.SideSlotIndex;
            var atkTeamUnits = MonoSingleton<BattleManagerView>.I.GetUnitsOfTeam(battleUnit.BattleTeam);
            foreach (var u in atkTeamUnits)
            {
                if (u.Slot.SideSlotIndex <= attackerSideSlot)
                {
                    u.unitImageGo.GetComponent<SpriteRenderer>().sortingOrder = -5;
                }
            }


        }
    

        if (mustMoveMiddleUnit)
		{
			var middleUnit = battleUnit.BattleTeam.GetUnitAtSlot(1);
			var middleUnitView = MonoSingleton<BattleManagerView>.I.GetUnitView(middleUnit);
			// A dead middle unit stays put. The move runs as its own coroutine, so the attack does
			// not wait for it.
			if (middleUnit.IsAlive)
			{
                StartCoroutine(
                    middleUnitView.MoveToWorldPivotCO(MonoSingleton<BattlePositioner>.I.GetBackPivot(middleUnitView.Slot.slotIndex), MonoSingleton<ConfigManager>.I.battleConfig.elementalBattleTween)
                );
			}
		}

		if (actionType == BattleActionType.PhysicalAttack)
			SFXManager.I.PlaySFX("Battle_Attack", 0.5f, false);

		if (actionType == BattleActionType.ElementalAttack)
		{
			// Example: key "Abc" with Strong gives Units/abc_sfx_power2; elemental types other
			// than Normal and Strong get no number.
			string path = "Units/" + battleUnit.Key.ToLower() + "_sfx_power";
			if (pars.elementalAttackType == ElementalAttackType.Normal)
			{
				path += "1";
			}
			else if (pars.elementalAttackType == ElementalAttackType.Strong)
			{
				path += "2";
			}

			SFXManager.I.PlaySFX(path, 0.5f, true);
		}

		// isHirok is true only for this key's Normal elemental attack, which fades the sprite out
		// at the ranged pivot and back in after the hit.
		bool isHirok = battleUnit.Key == "Hirok" && pars.elementalAttackType == ElementalAttackType.Normal;
		var originalPivot = WorldPivot;
        // Both branches play the same preparation; only the destination and tween differ. Melee
        // goes to the defender's melee pivot, everything else to its ranged pivot.
        if (actionData.isMelee)
		{
			yield return PlayAnimationCO("PrepareAttack", MonoSingleton<ConfigManager>.I.battleConfig.prepareAttackAnimDelay);
			yield return MoveToWorldPivotCO(MonoSingleton<BattlePositioner>.I.GetMeleePivot(defendingUnitView.Slot.slotIndex), MonoSingleton<ConfigManager>.I.battleConfig.physicalBattleTween);
		}
		else
		{
			yield return PlayAnimationCO("PrepareAttack", MonoSingleton<ConfigManager>.I.battleConfig.prepareAttackAnimDelay);
			yield return MoveToWorldPivotCO(MonoSingleton<BattlePositioner>.I.GetRangedPivot(defendingUnitView.Slot.slotIndex), MonoSingleton<ConfigManager>.I.battleConfig.elementalBattleTween);
			if(isHirok)
			{
				StartCoroutine(DisappearCO());
			}
        }

		var vfxName = string.Empty;
		switch (actionType)
		{
			case BattleActionType.PhysicalAttack:
				vfxName = "physical";
				break;

			case BattleActionType.ElementalAttack:
				
				switch (pars.elementalAttackType)
				{
					case ElementalAttackType.Normal:
						vfxName = "power1";
						break;
					case ElementalAttackType.Strong:
						vfxName = "power2";
						break;
				}
				break;
		}

		GameObject vfxGo = null;
		// Tries Prefabs/VFX/<Key>_vfx_<name> first and falls back to default_vfx_<name>. An
		// elemental type outside Normal and Strong leaves the name empty, so the paths end in
		// _vfx_.
		var vfxPath = battleUnit.Key + "_vfx_" + vfxName;
		var vfxPrefab = Resources.Load<GameObject>("Prefabs/VFX/" + vfxPath);
		if (vfxPrefab == null)
		{
			vfxPath = "default_vfx_" + vfxName;
			vfxPrefab = Resources.Load<GameObject>("Prefabs/VFX/" + vfxPath);
		}

		// Physical attacks never spawn an effect, even when a prefab is found.
		if (vfxPrefab != null && actionType != BattleActionType.PhysicalAttack)
		{
			vfxGo = Instantiate(vfxPrefab, vfxPivot);
			vfxGo.transform.localPosition = Vector3.zero;
			vfxGo.transform.localEulerAngles = vfxPrefab.transform.localEulerAngles;
			if (battlePosition == BattlePosition.Right)
			{
				ApplyVFXRightCorrection(vfxGo);
			}
		}

		var color = Color.cyan;
		if (actionType == BattleActionType.PhysicalAttack)
		{
			color = Color.yellow;
		}

		SetDebugColor(color);
		yield return PlayAnimationCO("ExecuteAttack", MonoSingleton<ConfigManager>.I.battleConfig.executeAttackAnimDelay);

		if(isHirok)
		{
			// AppearCO waits 2 seconds itself before fading back in.
			StartCoroutine(AppearCO());
		}

		// Only non-physical attacks wait for the effect. Example: vfxDuration 0, elemental default
		// 1.5 and offset 0.2 give a 1.7 second wait; vfxDuration 0.8 gives 1.0.
		if (!MonoSingleton<ConfigManager>.I.battleConfig.instantAnimations && actionType != BattleActionType.PhysicalAttack)
		{
			var duration = 0f;
			if (actionData.vfxDuration > 0)
				duration = actionData.vfxDuration;
			else
				duration = actionType == BattleActionType.PhysicalAttack ? MonoSingleton<ConfigManager>.I.battleConfig.physicalAttackDefaultDuration : MonoSingleton<ConfigManager>.I.battleConfig.elementalAttackDefaultDuration;

			duration += MonoSingleton<ConfigManager>.I.battleConfig.specialAttackDurationOffset;
            yield return new WaitForSeconds(duration);
		}

		if (vfxGo != null)
		{
			Destroy(vfxGo);
		}

		// The visuals' local offset is reset first. The unit's game effect is then applied after
		// the hit visuals and before the walk back.
		unitVisuals.transform.localPosition = new Vector3(0, 0, 0);
		actionLogic.Trigger();

		if (mustMoveMiddleUnit)
		{
			// The same slot-1 unit is looked up again and, if still alive, sent back to its own
			// slot.
			var middleUnit = battleUnit.BattleTeam.GetUnitAtSlot(1);
			var middleUnitView = MonoSingleton<BattleManagerView>.I.GetUnitView(middleUnit);
			if (middleUnit.IsAlive)
			{
				StartCoroutine(middleUnitView.MoveToWorldPivotCO(middleUnitView.slot.transform, MonoSingleton<ConfigManager>.I.battleConfig.returnBattleTween));
			}
		}

		if(actionType == BattleActionType.ElementalAttack)
		{
			MonoSingleton<BattleManagerView>.I.RestoreUnitsSortingOrder();
		}

		originalPivot = slot.transform;
		yield return MoveToWorldPivotCO(originalPivot, MonoSingleton<ConfigManager>.I.battleConfig.returnBattleTween);

		// The tint runs before EndActing, so other views see IsActing clear only after the unit is
		// back at its slot.
		SetDebugColor(battleUnit.IsAlive ? Color.white : Color.black);

		EndActing();
	}

	/// <summary>
	/// Waits 2 seconds, then lowers the cutoff from 1 to 0 at a rate of 4 per second, taking about
	/// a quarter second, and pins it at 0.
	/// </summary>
	private IEnumerator AppearCO()
	{
		yield return new WaitForSeconds(2);
        var t = 0f;
        while (t < 1)
        {
            t += Time.deltaTime * 4;
			SetCutoff(1 - t);
            yield return null;
        }
        SetCutoff(0);
    }

    /// <summary>
    /// Raises the cutoff from 0 to 1 over about half a second, then pins it at 1 to clear the last
    /// frame's overshoot.
    /// </summary>
    private IEnumerator DisappearCO()
    {
        var t = 0f;
        while (t < 1)
        {
            t += Time.deltaTime*2;
            SetCutoff(t);
            yield return null;
        }
        SetCutoff(1);
    }

	private void SetCutoff(float cutoff)
	{
        // Renderer.material gives this renderer its own material instance, so the cutoff does not
        // change other units sharing the material.
        unitImageGo.GetComponent<SpriteRenderer>().material.SetFloat("_Cutoff", cutoff);
    }

    void EndActing()
	{
		// Clears the acting state other views poll, then returns to the stored idle state.
		IsActing = false;
		currentTargetUnit = null;

		animator.Play(currentIdleAnim);
	}


	/// <summary>
	/// Mirrors the effect for right-side units. It flips the x scale, turns each particle system
	/// 180 degrees about the vertical through this unit, and negates its y velocity multiplier.
	/// </summary>
	private void ApplyVFXRightCorrection(GameObject vfxGo)
	{
		vfxGo.transform.localScale = new Vector3(-1f, 1f, 1f);
		var ps = vfxGo.GetComponentsInChildren<ParticleSystem>();
		foreach (var p in ps)
		{
			p.transform.RotateAround(transform.position, Vector3.up, 180);
			var velModule = p.velocityOverLifetime;
			velModule.yMultiplier *= -1;
		}
	}

	void HandleDeath(BattleUnit bu)
	{
		SFXManager.I.PlaySFX("Battle_Gormita_Defeated", 1f, true);
        // The black tint is not gated by useDebugColors.
        unitVisuals.GetComponentInChildren<SpriteRenderer>().color = Color.black;
	}

	public void RotateToSlot(BattleArenaSlot slot)
	{
		// Dead units ignore slot changes.
		if (battleUnit.IsDead)
			return;

		StartCoroutine(RotateToSlotCO(slot));
	}

	private IEnumerator RotateToSlotCO(BattleArenaSlot slot)
	{
		IsActing = true;
		yield return StartCoroutine(PlayAnimationCO("ChangeSlot", 0)); 
		yield return StartCoroutine(MoveToWorldPivotCO(slot.transform, MonoSingleton<ConfigManager>.I.battleConfig.slotChangeTween));

		// The slot field changes only after the move ends, so Slot reports the old slot while the
		// unit travels.
		this.slot = slot;
		EndActing();
	}

	/// <summary>
	/// Detaches the billboard from its pivot so its Update stops placing the unit, then moves the
	/// unit by hand. Each frame t grows by speed times delta time; x and z ease along their curves,
	/// while y moves linearly plus the jump curve. Example: speed 2 at 60 frames per second ends
	/// after about 30 frames. The pivot's position is read every frame, and at the end the
	/// billboard is re-anchored to it so the unit snaps exactly.
	/// </summary>
	private IEnumerator MoveToWorldPivotCO(Transform pivotTr, BattleTween tween)
	{
		// Starts from the current anchor if there is one, otherwise from this transform's own
		// position.
		var originalPivotPos = WorldPivot != null ? WorldPivot.position : transform.position;

		var splat = GetComponent<SplatBillboard>();
		splat.onWorldPivot = null;

		var curveX = tween.curveX;
		var jumpY = tween.jumpY;
		var curveZ = tween.curveZ;

		var speed = tween.speed;

		var t = 0f;
		while (t < 1)
		{
			// While paused the move waits, and goes on from where it stood on resume.
			while(MonoSingleton<BattleManager>.I.IsPaused)
			{
				yield return null;
			}
			t += speed * Time.deltaTime;
			var endPivotPos = transform.position;
			endPivotPos.x = Mathf.Lerp(originalPivotPos.x, pivotTr.position.x, curveX.Evaluate(t));
			endPivotPos.y = Mathf.Lerp(originalPivotPos.y, pivotTr.position.y, t) + jumpY.Evaluate(t);
            endPivotPos.z = Mathf.Lerp(originalPivotPos.z, pivotTr.position.z, curveZ.Evaluate(t));
            splat.SplatOnPos(endPivotPos);
			yield return null;
		}

		PlaceAtWorldPivot(pivotTr);
	}

	public void PlaceAtWorldPivot(Transform pivotTr)
	{
		var splat = GetComponent<SplatBillboard>();
		splat.onWorldPivot = pivotTr;
	}

	public Transform WorldPivot
	{
		get
		{
			var splat = GetComponent<SplatBillboard>();
			return splat.onWorldPivot;
		}
	}

	private void SetDebugColor(Color color)
	{
		// Tints only when debug colors are on in the battle config; otherwise the sprite colour is
		// left untouched.
		if(MonoSingleton<ConfigManager>.I.battleConfig.useDebugColors)
		{
            unitVisuals.GetComponentInChildren<SpriteRenderer>().color = color;
        }
    }

}

}
