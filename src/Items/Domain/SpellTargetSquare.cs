/*
 * Records a board square's row and column as a spell target, optionally with the character
 * standing on it.
 */
namespace Zenvodor.XQuest1.Items.Domain
{
    public class SpellTargetSquare
    {
        public int Row;
        public int Col;
        public LevelCharacter Character;

        /// <summary>
        /// The position is copied at construction, so later moves of the character are not
        /// reflected.
        /// </summary>
        public SpellTargetSquare(LevelCharacter character)
        {
            this.Character = character;
            this.Row = this.Character.Row;
            this.Col = this.Character.Col;
        }

        /// <summary>
        /// When useCharacter is false, Character stays null even if the square holds a character.
        /// </summary>
        public SpellTargetSquare(LevelSquare square, bool useCharacter)
        {
            this.Row = square.Row;
            this.Col = square.Col;
            if (useCharacter)
            {
                this.Character = square.Character;
            }
        }
    }
}
