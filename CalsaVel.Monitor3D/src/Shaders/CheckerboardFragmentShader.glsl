// Checkerboard stereo: alternating pixels show the left and right halves of the frame.
uniform sampler2D tex;
void main()
{
    vec2 uv = gl_TexCoord[0].st;
    float right = mod(floor(gl_FragCoord.x) + floor(gl_FragCoord.y), 2.0);
    gl_FragColor = texture2D(tex, vec2(uv.x * 0.5 + right * 0.5, uv.y));
}
