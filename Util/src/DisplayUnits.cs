namespace Util {
	/// <summary>
	/// Result quantity of a load case combination (and, mapped by HelperMethods.GetLfkUnitForLfUnit, of a load case).
	/// </summary>
	public enum LFKResultDisplayUnit {
		FeldBew, FeldBem, StützBew, StützBem, Durchstanzen,
		FeldM_xx, FeldM_xxQuer, FeldM_yy, FeldM_yyQuer, StützM_xx,
		FeldV, StützV, StützV_MitRest, FeldV_Bem, Setzung,
		None, SumCurveBearingStress, kN, kNm, N, Nm, ABSN, ABSNm, Deg,
		Normalkraft_x, Normalkraft_y, Moment_x, Moment_z, Gleitung_xy, Gleitung_yz, Schubkraft_x, Schubkraft_y
	}

	/// <summary>
	/// Result quantity of a single load case.
	/// </summary>
	public enum LFResultDisplayUnit { M_xx, M_xxQuer, M_yy, M_yyQuer, MXY, V, Vx, Vy, V_Bem, Setzung }
}
