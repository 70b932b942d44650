namespace zaltanix.core.model.character {
	/// <summary>
	/// Builds a character from its template and its save data.
	/// </summary>
	public interface ICharacterFactory<TCharacter, TStatic, TDynamic> {

		TCharacter Create(TStatic template, TDynamic data);
	}
}
