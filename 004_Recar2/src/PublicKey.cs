/// <summary>
/// Holds one constant: a hex public key prefixed with ", PublicKey=", so it can be appended to an
/// assembly name to form a strong-name reference string.
/// </summary>
internal static class PublicKey
{
	#region Fields

	public const string Key =
		", PublicKey=00240000048000009400000006020000002400005253413100040000010001002149e33c3b51359ca18da48940659097f34e4ef36bd91fdd65d9e22d4fccf6f24febace453b56187a9929bb76462c731a926c39ecad9b61a3354a58bfad1de51dc5652a68c9e5e53f120f3fbb1b121faaf4f98848bbea09038f930f2b07339768a2067e9ddab100e79b6cd2ea0a276efa4f65c236efe7aa700bec63556c148c3";

	#endregion Fields
}
