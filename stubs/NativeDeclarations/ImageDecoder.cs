// Stand-in: declarations of outside code for module1.cs - the image decoder's (stb_image) internal
// structs it points to. Layout-free: module1.cs reaches their fields by byte offset.

internal struct stbi__context { }

internal struct stbi__huffman { }

internal struct stbi__jpeg { }

internal struct stbi__zhuffman { }

internal struct stbi__zbuf { }

internal struct stbi__png { }

internal struct stbi__gif { }
