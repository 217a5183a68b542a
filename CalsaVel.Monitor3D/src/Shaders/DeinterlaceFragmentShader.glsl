// Blend deinterlace: averages each line with the line below it.
uniform sampler2D tex;
uniform vec2 texelSize;
void main()
{
    vec2 uv = gl_TexCoord[0].st;
    gl_FragColor = 0.5 * (texture2D(tex, uv) + texture2D(tex, uv + vec2(0.0, texelSize.y)));
}
