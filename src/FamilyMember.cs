/// <summary>
/// Kid is the player itself, so it is the default that needs no member.
/// </summary>
public enum FamilyMember {
    Kid,
    Father,
    Mother,
    Sibling1,
    Sibling2
}
